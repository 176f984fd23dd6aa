/*
 * Builds one cutting path block from a sub curve, a top curve and an optional bottom curve, and
 * keeps the connection vectors that tie top-curve positions to bottom-curve positions. The main
 * constructor turns the top curve to run with the sub curve, then turns and re-seams the bottom
 * curve to run with the top. It then builds the block and generates connections according to
 * whether each curve is open or closed. Connections live in three lists, one per cutting type, and
 * most methods reach them through the Connections property, so Settings.CutType decides which list
 * is read, replaced, sorted and thinned. UpdateConnections pins the first connection to the curve
 * starts, wraps seam parameters and drops near-duplicates after each auto-connect routine. Blocks
 * can also be deep-copied, transformed in place and have their connections saved and loaded in a
 * fixed list order.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.IO;
using devDept.Geometry;
using System.Linq;

namespace Cam2d2.Bev5xV2
{
    public partial class ToolPathBlock : Block
    {
        public string Name = "Blk";

        /// <summary>
        /// Each new instance gets a fresh GUID string, including copies made by the copy
        /// constructor, so two blocks never share a BlockName unless it is passed in explicitly.
        /// </summary>
        public string BlockName = Guid.NewGuid().ToString();
        public CompCurve SubCurve;
        public CompCurve TopCurve;
        /// <summary>
        /// Optional: null when the block has only a top contour, which switches AutoConnect to
        /// fixed-vector connections and makes UpdateConnections take the top-only sorting path.
        /// </summary>
        public CompCurve BotCurve;
        /// <summary>
        /// Counts the pieces that the quality intervals split the 0..1 range into: one for each gap
        /// before an interval, one for each non-empty interval and one for a trailing gap. For
        /// [0.2,0.5] and [0.5,0.8] the count is 4: the gap 0..0.2, the two intervals and the gap
        /// 0.8..1. An empty list gives 1. The count only matches the real pieces when the intervals
        /// are sorted and do not overlap.
        /// </summary>
        public int QualityCount
        {
            get
            {
                int cnt = 0;
                double last = 0;
                foreach (Pair<Interval, Quality> q in Qualities)
                {
                    double l = q.First.Left;
                    double r = q.First.Right;

                    // A gap counts only when this interval starts after the previous one ended;
                    // intervals that touch at the same value add no gap.
                    if (l > last)
                        cnt++;

                    // A zero-length interval marks a point and adds no piece of its own.
                    if (l != r)
                        cnt++;

                    last = r;
                }
                if (last < 1.0)
                    cnt++;

                return cnt;
            }
        }

        /// <summary>
        /// One list per cutting type, so switching Settings.CutType swaps which set of connections
        /// the rest of the class edits without losing the others.
        /// </summary>
        public List<ConnectionVector> ConnectionsRuled = new List<ConnectionVector>();
        public List<ConnectionVector> ConnectionsDynamic = new List<ConnectionVector>();
        public List<ConnectionVector> ConnectionsNormal = new List<ConnectionVector>();

        /// <summary>
        /// Picks the connection list for the current cut type. Normal reads and writes
        /// ConnectionsNormal; any other type than Ruled, Dynamic or Normal uses ConnectionsRuled.
        /// Settings must be set before this is used.
        /// </summary>
        public List<ConnectionVector> Connections
        {
            get 
            {
                if (Settings.CutType == CuttingType.Ruled)
                    return ConnectionsRuled;
                
                if (Settings.CutType == CuttingType.Dynamic)
                    return ConnectionsDynamic;

                if (Settings.CutType == CuttingType.Normal)
                    return ConnectionsNormal;
                
                return ConnectionsRuled;
            }
            set
            {
                if (Settings.CutType == CuttingType.Ruled)
                    ConnectionsRuled = value;
                else if (Settings.CutType == CuttingType.Dynamic)
                    ConnectionsDynamic = value;
                else if (Settings.CutType == CuttingType.Normal)
                    ConnectionsNormal = value;
                else
                    ConnectionsRuled= value;
            }
        }

        public List<Microjoint5X> MicroJoints = new List<Microjoint5X>();
        public List<Entity> LeadEnts = new List<Entity>();
        /// <summary>
        /// Each pair holds a parameter interval and the quality that applies over it; QualityCount
        /// reads these in list order.
        /// </summary>
        public List<Pair<Interval, Quality>> Qualities = new List<Pair<Interval, Quality>>();

        public Point3D mLeadinPos, mLeadoutPos;
        public Vector3D mLeadinArcVec, mLeadoutArcVec;
        public Arc mLeadinArc, mLeadoutArc;
        public Line mFirstCut, mLastCut;
        public LinearPath DisplayCurve;
        public ToolPathSettings Settings;
        public bool IsStop;
        public bool StopConditional;
        public DataPoint DP;
        public DataPoint MeasurePoint;

        public DoubleMap ExtraStandoff; 
        public Poly3D ExtraStandoffPoly;

        /// <summary>
        /// Deep copy. Every list, curve, point and connection is rebuilt so that editing or
        /// transforming the copy leaves the source untouched. The Quality values in Qualities are
        /// reused rather than rebuilt.
        /// </summary>
        public ToolPathBlock(ToolPathBlock bl) : base()
        {
            Name = "Blk";
            BlockName = Guid.NewGuid().ToString();
            ConnectionsRuled = new List<ConnectionVector>();
            ConnectionsDynamic = new List<ConnectionVector>();
            ConnectionsNormal = new List<ConnectionVector>();
            MicroJoints = new List<Microjoint5X>();
            LeadEnts = new List<Entity>();
            Qualities = new List<Pair<Interval, Quality>>();

            // The earlier assignments are overwritten here. Only the fresh lists and the new GUID
            // survive from them.
            Name = bl.Name;
            IsStop = bl.IsStop;
            if (bl.DP != null)
                DP = new DataPoint(bl.DP);
            if (bl.MeasurePoint != null)
                MeasurePoint = new DataPoint(bl.MeasurePoint);

            StopConditional = bl.StopConditional;
            SubCurve = new CompCurve(bl.SubCurve);
            TopCurve = new CompCurve(bl.TopCurve);
            // BotCurve, DP, MeasurePoint, the lead positions and the first and last cut lines are
            // copied only when set. SubCurve, TopCurve and Settings are copied unconditionally.
            if (bl.BotCurve != null)
                BotCurve = new CompCurve(bl.BotCurve);
            if (bl.mLeadinPos != null)
                mLeadinPos = (Point3D)bl.mLeadinPos.Clone();
            if (bl.mLeadoutPos != null)
                mLeadoutPos = (Point3D)bl.mLeadoutPos.Clone();
            if (bl.mFirstCut != null)
                mFirstCut = (Line)bl.mFirstCut.Clone();
            if (bl.mLastCut != null)
                mLastCut = (Line)bl.mLastCut.Clone();
            foreach (ConnectionVector cv in bl.ConnectionsRuled)
                ConnectionsRuled.Add(new ConnectionVector(cv));
            foreach (ConnectionVector cv in bl.ConnectionsDynamic)
                ConnectionsDynamic.Add(new ConnectionVector(cv));
            foreach (ConnectionVector cv in bl.ConnectionsNormal)
                ConnectionsNormal.Add(new ConnectionVector(cv));
            Settings = new ToolPathSettings(bl.Settings);
            foreach (Entity e in bl.Entities)
            {
                Entity cloned = (Entity)e.Clone();
                Entities.Add(cloned);
                // Membership is tested against the source's own entity objects, so the copy's
                // LeadEnts holds the matching clones rather than the source's entities.
                if (bl.LeadEnts.Contains(e))
                    LeadEnts.Add(cloned);
            }
            foreach (Microjoint5X mj in bl.MicroJoints)
                MicroJoints.Add(new Microjoint5X(mj));
            foreach (Pair<Interval, Quality> iter in bl.Qualities)
                Qualities.Add(new Pair<Interval, Quality>(new Interval(iter.First.Left, iter.First.Right), iter.Second));
        }

        /// <summary>
        /// Transforms the toolpathblock with the given transformation
        /// </summary>
        /// <param name="t"></param>
        public void Transform(Transformation t)
        {
            SubCurve.Transform(t);
            TopCurve.Transform(t);
            if (BotCurve != null)
                BotCurve.Transform(t);
            foreach (ConnectionVector cv in ConnectionsRuled)
                cv.Transform(t);
            foreach (ConnectionVector cv in ConnectionsDynamic)
                cv.Transform(t);
            foreach (ConnectionVector cv in ConnectionsNormal)
                cv.Transform(t);
            foreach (Entity e in Entities)
                e.TransformBy(t);

            Settings.Transform(t);
            foreach (Microjoint5X mj in MicroJoints)
                mj.Transform(t);

            if (DP != null)
                DP.TransformBy(t);

            if (MeasurePoint != null)
                MeasurePoint.TransformBy(t);
        }

        /// <summary>
        /// Returns transformed copies of the top positions of the list chosen by the current cut
        /// type; the stored connections are left unchanged because each point is cloned before
        /// TransformBy.
        /// </summary>
        public List<Point3D> GetTopConnectionPoints(Transformation t)
        {
            List<Point3D> res = new List<Point3D>();
            foreach (ConnectionVector c in Connections)
            {
                Point3D p = (Point3D) c.TopPos.Clone();
                p.TransformBy(t);
                res.Add(p);
            }
            return res;
        }

        /// <summary>
        /// Same as GetTopConnectionPoints, but for the bottom positions of each connection.
        /// </summary>
        public List<Point3D> GetBotConnectionPoints(Transformation t)
        {
            List<Point3D> res = new List<Point3D>();
            foreach (ConnectionVector c in Connections)
            {
                Point3D p = (Point3D) c.BotPos.Clone();
                p.TransformBy(t);
                res.Add(p);
            }
            return res;
        }

        /// <summary>
        /// Stores the given curves as they are, with no direction correction, block building or
        /// connections. Settings stays null here, so it must be assigned before Connections or
        /// UpdateConnections is used.
        /// </summary>
        public ToolPathBlock(string name, string blockname, CompCurve sc, CompCurve tc, CompCurve bc)
        {
            Name = name;
            BlockName = blockname;
            SubCurve = sc;
            TopCurve = tc;
            BotCurve = bc;
        }
        /// <summary>
        /// Order matters: Settings is set first because AutoConnect and UpdateConnections read it.
        /// The top curve is aligned with the sub curve before the bottom curve is aligned with the
        /// top, and connections are generated last, once every curve has its final direction and
        /// seam.
        /// </summary>
        public ToolPathBlock(string name, EntityContour sub, EntityContour top, EntityContour bot, ToolPathSettings settings, bool doautononnect = true)
        {
            Settings = settings;
            Name = name;
            // Contours are joined into composite curves with a 0.001 tolerance.
            SubCurve = new CompCurve(sub.CurveList, false, 0.001);
            TopCurve = new CompCurve(top.CurveList, false, 0.001);
            MakeSameDirection();
            if (bot != null)
            {
                BotCurve = new CompCurve(bot.CurveList, false, 0.001);
                CorrectDirection();
            }
            CreateBlock();

            if (doautononnect)
                AutoConnect();
        }

        /// <summary>
        /// A stop block is a zero-length path at the stop point with default settings and no bottom
        /// curve, flagged through IsStop and StopConditional.
        /// </summary>
        public ToolPathBlock(string name, Point3D stop, bool conditional)
        {
            Settings = new ToolPathSettings();
            Name = name;
            IsStop = true;
            StopConditional = conditional;
            SubCurve = new CompCurve(stop, 0.001);
            TopCurve = new CompCurve(stop, 0.001);
            CreateBlock();
        }

        /// <summary>
        /// Like the stop block, a measure block is a zero-length path at the measure point; the
        /// point is copied so later transforms do not move the caller's instance.
        /// </summary>
        public ToolPathBlock(DataPoint measurepoint)
        {
            Settings = new ToolPathSettings();
            Name = measurepoint.name;
            MeasurePoint = new DataPoint(measurepoint);
            SubCurve = new CompCurve(measurepoint, 0.001);
            TopCurve = new CompCurve(measurepoint, 0.001);
            CreateBlock();
        }

        /// <summary>
        /// Reverses the top curve when it runs against the sub curve. A degenerate sub curve
        /// (length up to 1e-06) gives no usable tangent, so the top curve is simply replaced by a
        /// copy of it.
        /// </summary>
        private void MakeSameDirection()
        {
            if (SubCurve.Length <= 1e-06)
            {
                TopCurve = new CompCurve(SubCurve);
                return;
            }

            // The sample is taken at the middle of the longest piece of the sub curve, away from
            // joints between pieces where the tangent can jump. The matching top point is the
            // closest one to it.
            Point3D p0 = SubCurve.LongestCurve.PointAt(SubCurve.LongestCurve.Domain.Mid);
            Point3D p1 = TopCurve.ClosestPointTo(p0);

            double p0Par = SubCurve.Param(p0);
            double p1Par = TopCurve.Param(p1);
            bool same = SameDirection(SubCurve, TopCurve, p0Par, p1Par);
            if (!same)
                TopCurve.Reverse();
        }

        /// <summary>
        /// Writes the ruled, dynamic and normal lists in that fixed order, each prefixed by its
        /// count; LoadConnections must read them back in the same order.
        /// </summary>
        internal void SaveConnections(BinaryWriter bw)
        {
            bw.Write(ConnectionsRuled.Count);
            foreach (ConnectionVector c in ConnectionsRuled)
                c.Save(bw);
            bw.Write(ConnectionsDynamic.Count);
            foreach (ConnectionVector c in ConnectionsDynamic)
                c.Save(bw);
            bw.Write(ConnectionsNormal.Count);
            foreach (ConnectionVector c in ConnectionsNormal)
                c.Save(bw);
        }

        /// <summary>
        /// Clears all three lists first, so loading replaces rather than appends; version is passed
        /// on for each connection to interpret its own fields.
        /// </summary>
        internal void LoadConnections(BinaryReader br, int version)
        {
            ConnectionsRuled.Clear();
            ConnectionsDynamic.Clear();
            ConnectionsNormal.Clear();
            int cnt = br.ReadInt32();
            for (int i = 0; i < cnt; i++)
                ConnectionsRuled.Add(ConnectionVector.Load(br, version));
            cnt = br.ReadInt32();
            for (int i = 0; i < cnt; i++)
                ConnectionsDynamic.Add(ConnectionVector.Load(br, version));
            cnt = br.ReadInt32();
            for (int i = 0; i < cnt; i++)
                ConnectionsNormal.Add(ConnectionVector.Load(br, version));
        }

        /// <summary>
        /// Chooses how to line up the bottom curve with the top one from the four open/closed
        /// combinations. Only the closed/closed case also moves curve seams.
        /// </summary>
        private void CorrectDirection()
        {
            if (TopCurve.Closed && BotCurve.Closed)
            {
                CorrectDirectionClosedClosed();
                return;
            }

            if (!TopCurve.Closed && !BotCurve.Closed)
            {
                CorrectDirectionOpenOpen();
                return;
            }

            if (TopCurve.Closed && !BotCurve.Closed)
            {
                CorrectDirectionClosedOpen();
                return;
            }

            //!TopCurve.Closed && BotCurve.Closed
            CorrectDirectionOpenClosed();
        }

        /// <summary>
        /// Uses the first connection found between the curves, or, when none is found, pairs the
        /// bottom start with its closest top point, and reverses the bottom curve if its tangent
        /// there opposes the top tangent.
        /// </summary>
        private void CorrectDirectionClosedOpen()
        {
            // The list is unsorted, so connections[0] is whichever matching segment happened to be
            // collected first.
            List<ConnectionVector> connections = GetConnectionVectors2(TopCurve, BotCurve);
            if (connections.Count <= 0)
            {
                Point3D p1 = TopCurve.ClosestPointTo(BotCurve.StartPoint);
                double p1Par = TopCurve.Param(p1);

                connections.Add(new ConnectionVector(p1Par, 0, p1, BotCurve.StartPoint));
            }

            bool same = SameDirection(TopCurve, BotCurve, connections[0].TopParam, connections[0].BotParam);
            if (!same)
                BotCurve.Reverse();
        }

        /// <summary>
        /// Mirror of CorrectDirectionClosedOpen: the fallback pairs the top start with its closest
        /// point on the closed bottom curve.
        /// </summary>
        private void CorrectDirectionOpenClosed()
        {
            List<ConnectionVector> connections = GetConnectionVectors2(TopCurve, BotCurve);
            if (connections.Count <= 0)
            {
                Point3D p1 = BotCurve.ClosestPointTo(TopCurve.StartPoint);
                double p1Par = BotCurve.Param(p1);

                connections.Add(new ConnectionVector(0, p1Par, TopCurve.StartPoint, p1));
            }

            bool same = SameDirection(TopCurve, BotCurve, connections[0].TopParam, connections[0].BotParam);
            if (!same)
                BotCurve.Reverse();
        }

        /// <summary>
        /// Treats the curves as running the same way when the tangent of c2 is closer in angle to
        /// the tangent of c1 than its negation is, that is, when they are at most 90 degrees apart.
        /// For (1,0,0) against (0.6,0.8,0) the angles are about 53 and 127 degrees, so the result
        /// is true. An exact 90-degree case also counts as same.
        /// </summary>
        private bool SameDirection(CompCurve c1, CompCurve c2, double par1, double par2)
        {
            Vector3D v1 = c1.Tangent(par1);
            Vector3D v2 = c2.Tangent(par2);
            Vector3D v3 = new Vector3D(v2.X, v2.Y, v2.Z);
            v3.Negate();

            v1.Normalize();
            v2.Normalize();
            v3.Normalize();

            double a = Vector3D.AngleBetween(v1, v2);
            double b = Vector3D.AngleBetween(v1, v3);
            bool same = a <= b;
            return same;
        }

        /// <summary>
        /// With two open curves the better direction is whichever pairing of sample points gives
        /// the shorter total connecting length.
        /// </summary>
        private void CorrectDirectionOpenOpen()
        {
            double l1, l2;
            CalcConLength(30, out l1, out l2);
            if (l2 < l1)
                BotCurve.Reverse();
        }

        /// <summary>
        /// First moves both seams to the first connection in sorted order so that both closed
        /// curves start at a matching pair. When there is none, the bottom seam is moved to the
        /// point nearest the top start. Only then is the direction compared by connecting length.
        /// </summary>
        private void CorrectDirectionClosedClosed()
        {
            List<ConnectionVector> connections = GetConnectionVectors2(TopCurve, BotCurve);
            connections.Sort();

            if (connections.Count > 0)
            {
                TopCurve.ChangeStart(connections[0].TopParam);
                BotCurve.ChangeStart(connections[0].BotParam);
            }
            else
            {
                Point3D p1 = BotCurve.ClosestPointTo(TopCurve.StartPoint);
                double p1Par = BotCurve.Param(p1);
                BotCurve.ChangeStart(p1Par);
            }

            double l1, l2;
            CalcConLength(30, out l1, out l2);
            if (l2 < l1)
                BotCurve.Reverse();
        }
        /// <summary>
        /// Samples cnt evenly spaced parameters from 0 to 1 on the top curve. l1 sums distances to
        /// the bottom curve at the same parameter and l2 at the mirrored parameter 1 - t. With cnt
        /// 30 the step is 1/29; at t = 0 the top start is measured against the bottom start for l1
        /// and the bottom end for l2. A smaller l2 means the bottom curve runs backwards.
        /// </summary>
        private void CalcConLength(int cnt, out double l1, out double l2)
        {
            l1 = 0;
            l2 = 0;
            double fcnt = cnt - 1;
            for (int i = 0; i < cnt; i++)
            {
                double par1 = i / fcnt;
                double par2 = 1 - par1;
                Point3D p1 = TopCurve.Eval(par1);
                Point3D p2 = BotCurve.Eval(par1);
                Point3D p3 = BotCurve.Eval(par2);
                l1 += p1.DistanceTo(p2);
                l2 += p1.DistanceTo(p3);
            }
        }
        /// <summary>
        /// Inserts before the first connection with a larger TopParam, so equal TopParams keep
        /// insertion order, and returns the new index. It returns -1 without inserting when a
        /// connection reached before that point is the same as the new one. Only entries up to the
        /// insertion point are compared with IsSame.
        /// </summary>
        internal int InsertConnectionSorted(ConnectionVector con)
        {
            for (int i = 0; i < Connections.Count; i++)
            {
                if (con.IsSame(Connections[i]))
                    return -1;

                if (Connections[i].TopParam > con.TopParam)
                {
                    Connections.Insert(i, con);
                    return i;
                }
            }
            //If not found insert last
            Connections.Add(con);
            return Connections.Count - 1;
        }

        /// <summary>
        /// Without a bottom curve, ruled connections are placed at both ends of the top curve using
        /// the fixed vector scaled to the engagement length, and dynamic ones are added along the
        /// path. With a bottom curve, the open/closed routine fills whichever list Settings.CutType
        /// selects through the Connections setter.
        /// </summary>
        private void AutoConnect()
        {
            if (BotCurve == null)
            {
                Vector3D vec = (Vector3D)Settings.FixedVector.Clone();
                vec.Length = Settings.Engagement.Length;
                ConnectionsRuled.Add(new ConnectionVector(0, TopCurve.StartPoint, vec, 0));
                ConnectionsRuled.Add(new ConnectionVector(1, TopCurve.EndPoint, vec, 0));
                AddDynamicConnections(vec);
            }
            else
            {
                if (TopCurve.Closed && BotCurve.Closed)
                    AutoClosedClosed();
                else if (!TopCurve.Closed && !BotCurve.Closed)
                    AutoOpenOpen();
                else if (TopCurve.Closed && !BotCurve.Closed)
                    AutoClosedOpen();
                else
                    AutoOpenClosed();
            }

            // When a bottom curve exists and ruled connections were made, the dynamic list is
            // rebuilt as copies of them with Ruled cleared. That makes RemoveDuplicates compare
            // these copies by direction instead of by parameters.
            if (BotCurve != null && ConnectionsRuled.Count > 0)
            {
                ConnectionsDynamic.Clear();
                foreach (ConnectionVector cv in ConnectionsRuled)
                {
                    ConnectionsDynamic.Add(new ConnectionVector(cv));
                }
                foreach (ConnectionVector dyn in ConnectionsDynamic)
                {
                    dyn.Ruled = false;
                }
            }
        }

        /// <summary>
        /// Adds dynamic connections at both ends of the top curve and at the start and middle of
        /// every piece of the sub curve. Each of these sub-curve points is mapped to a top-curve
        /// parameter, and only strictly interior parameters are kept so the ends are not added
        /// twice. Every connection uses the same vector, and the list is not sorted here.
        /// </summary>
        private void AddDynamicConnections(Vector3D v)
        {
            ConnectionsDynamic.Add(new ConnectionVector(0, TopCurve.StartPoint, v, 0));
            foreach (ICurve ic in SubCurve.curves)
            {
                double par1 = TopCurve.Param(ic.StartPoint);
                double par2 = TopCurve.Param(ic.PointAt(ic.Domain.Mid));

                if (par1 > 0 && par1 < 1)
                    ConnectionsDynamic.Add(new ConnectionVector(par1, ic.StartPoint, v, 0));

                if (par2 > 0 && par2 < 1)
                    ConnectionsDynamic.Add(new ConnectionVector(par2, ic.PointAt(ic.Domain.Mid), v, 0));
            }

            ConnectionsDynamic.Add(new ConnectionVector(1, TopCurve.EndPoint, v, 0));
        }

        /// <summary>
        /// Connections come from GetConnectionVectors2, sorted, and are padded so the top curve is
        /// covered from parameter 0 to 1. A missing end is paired with the closest point on the
        /// closed bottom curve.
        /// </summary>
        private void AutoOpenClosed()
        {
            Connections = GetConnectionVectors2(TopCurve, BotCurve);
            Connections.Sort();
            if (Connections.Count <= 0 || Connections[0].TopParam > 0)
            {
                Point3D p = BotCurve.ClosestPointTo(TopCurve.StartPoint);
                double par = BotCurve.Param(p);
                Connections.Insert(0, new ConnectionVector(0, par, TopCurve.StartPoint, p));
            }
            // The insertion above guarantees the list is non-empty, so the last element can be
            // read safely.
            if (Connections[Connections.Count - 1].TopParam < 1)
            {
                Point3D p = BotCurve.ClosestPointTo(TopCurve.EndPoint);
                double par = BotCurve.Param(p);
                Connections.Add(new ConnectionVector(1, par, TopCurve.EndPoint, p));
            }

            UpdateConnections();
        }

        /// <summary>
        /// Makes the closed top curve start at the point nearest the open bottom curve's start, so
        /// that both curves begin together. The connections are then collected again and pinned at
        /// (0,0) and (1,1).
        /// </summary>
        private void AutoClosedOpen()
        {
            Connections = GetConnectionVectors2(TopCurve, BotCurve);
            Connections.Sort();

            if (Connections.Count <= 0)
            {
                Point3D p1 = TopCurve.ClosestPointTo(BotCurve.StartPoint);
                double p1Par = TopCurve.Param(p1);
                TopCurve.ChangeStart(p1Par);
                Connections.Add(new ConnectionVector(0, 0, TopCurve.StartPoint, BotCurve.StartPoint));
            }

            // Sorts by bottom parameter so Connections[0] is the connection nearest the bottom
            // start. The top seam is moved only when that connection is not already exactly at
            // (0,0).
            Connections.Sort((a, b) => a.BotParam.CompareTo(b.BotParam));
            if (Connections[0].BotParam != 0 || Connections[0].TopParam != 0)
            {
                Point3D p1 = TopCurve.ClosestPointTo(BotCurve.StartPoint);
                double p1Par = TopCurve.Param(p1);
                TopCurve.ChangeStart(p1Par);
            }
            // ChangeStart shifts the top parameters, so the connections are collected again on the
            // reseamed curve before the end pairs are added.
            Connections = GetConnectionVectors2(TopCurve, BotCurve);
            Connections.Insert(0, new ConnectionVector(0, 0, TopCurve.StartPoint, BotCurve.StartPoint));
            Connections.Add(new ConnectionVector(1, 1, TopCurve.EndPoint, BotCurve.EndPoint));

            UpdateConnections();
        }

        /// <summary>
        /// Builds a lookup from each connection's top parameter to its direction in the active list
        /// and reads it at par; the result depends on Connections being filled for the current cut
        /// type.
        /// </summary>
        internal Vector3D GetInterpolatedDir(double par)
        {
            VecMap map = new VecMap();
            foreach (ConnectionVector cv in Connections)
            {
                map.Add(cv.TopParam, cv.Dir);
            }

            return map.Get(par, true);
        }

        /// <summary>
        /// Both curves are open and already aligned, so the found connections are simply bracketed
        /// by start-to-start and end-to-end pairs. Sorting is left to UpdateConnections.
        /// </summary>
        private void AutoOpenOpen()
        {
            Connections = GetConnectionVectors2(TopCurve, BotCurve);
            Connections.Insert(0, new ConnectionVector(0, 0, TopCurve.StartPoint, BotCurve.StartPoint));
            Connections.Add(new ConnectionVector(1, 1, TopCurve.EndPoint, BotCurve.EndPoint));
            UpdateConnections();
        }

        /// <summary>
        /// Moves both seams to the first found connection, then collects again because the
        /// parameters changed. When none exists, the bottom seam is moved to the point nearest the
        /// top start and a (0,0) connection is added so UpdateConnections has a first element to
        /// pin.
        /// </summary>
        private void AutoClosedClosed()
        {
            Connections = GetConnectionVectors2(TopCurve, BotCurve);
            
            if (Connections.Count > 0)
            {
                TopCurve.ChangeStart(Connections[0].TopParam);
                BotCurve.ChangeStart(Connections[0].BotParam);
            }

            Connections = GetConnectionVectors2(TopCurve, BotCurve);
            if (Connections.Count <= 0)
            {
                Point3D p1 = BotCurve.ClosestPointTo(TopCurve.StartPoint);
                double p1Par = BotCurve.Param(p1);
                BotCurve.ChangeStart(p1Par);
                Connections.Add(new ConnectionVector(0, 0, TopCurve.StartPoint, BotCurve.StartPoint));
            }
            Connections.Sort();
            UpdateConnections();
        }

        /// <summary>
        /// Makes connection idx the start of the closed path. The top seam moves to it and the list
        /// is rotated so idx comes first. For [a,b,c,d,e] and idx 2 the list becomes [c,d,e,a,b].
        /// </summary>
        internal void ChangeStartPos(int idx)
        {
            TopCurve.ChangeStart(Connections[idx].TopParam);

            for (int i = 0; i < idx; i++)
                Connections.Add(Connections[i]);

            Connections.RemoveRange(0, idx);

            // After the rotation a connection at top parameter 0 or 1 may sit on the wrong end.
            // Its bottom position decides: beyond the middle of the bottom curve it belongs at the
            // end (1), before the middle on a closed top curve it belongs at the start (0). The
            // first entry is skipped because it is the new start.
            for (int i = 1; i < Connections.Count; i++)
            {
                ConnectionVector cv = Connections[i];
                if (cv.TopParam == 0)
                {
                    Point3D pos = BotCurve.ClosestPointTo(cv.BotPos);

                    if (BotCurve.Param(pos) > 0.5)
                        cv.TopParam = 1;
                }
                else if (cv.TopParam == 1 && TopCurve.Closed)
                {
                    Point3D pos = BotCurve.ClosestPointTo(cv.BotPos);
                    if (BotCurve.Param(pos) < 0.5)
                        cv.TopParam = 0;
                }
            }
        }

        private double LinesLength(IEnumerable<Line> lines)
        {
            double res = 0;
            foreach (Line l in lines)
                res += l.Length();

            return res;
        }

        /// <summary>
        /// Unsorted
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <returns></returns>
        public static List<ConnectionVector> GetConnectionVectors2(CompCurve c1, CompCurve c2)
        {
            List<ConnectionVector> res = new List<ConnectionVector>();

            GeometryGrid3d<Line3d> grid1 = new GeometryGrid3d<Line3d>();
            GeometryGrid3d<Line3d> grid2 = new GeometryGrid3d<Line3d>();

            CreateGrid(c1, grid1);
            CreateGrid(c2, grid2);

            foreach (Segment3D segment in BevAPI.CollectConnectionSegments())
            {
                Line l = new Line(segment.P0, segment.P1);
                Point3D p1 = l.StartPoint;
                Point3D p2 = l.EndPoint;
                Extents3d e1 = new Extents3d(new Point3d(p1.X, p1.Y, p1.Z), 0.1);
                List<Line3d> s1 = grid1.Collect(e1);
                if (s1.Count > 0)
                {
                    Extents3d e2 = new Extents3d(new Point3d(p2.X, p2.Y, p2.Z), 0.1);
                    List<Line3d> s2 = grid2.Collect(e2);
                    if (s2.Count > 0)
                    {
                        Point3D y1 = c1.ClosestPointTo(p1);
                        double dis1 = p1.DistanceTo(y1);
                        if (dis1 <= 0.01)
                        {
                            Point3D y2 = c2.ClosestPointTo(p2);
                            double dis2 = p2.DistanceTo(y2);
                            if (dis2 <= 0.01)
                            {
                                double par1 = c1.Param(y1);
                                double par2 = c2.Param(y2);
                                // This test is strict, so a distance of exactly 0.01 passes the
                                // checks above and is still rejected here.
                                if (dis1 < 0.01 && dis2 < 0.01)
                                {
                                    // A hit on the seam of a closed c1 is stored at top parameter
                                    // 0. When c2 is also closed, a second copy at 1 is added so
                                    // both ends of the seam carry the connection.
                                    if (c1.Closed && y1.DistanceTo(c1.StartPoint) < 0.000001)
                                    {
                                        if (c2.Closed)
                                        {
                                            res.Add(new ConnectionVector(0, par2, y1, y2));
                                            res.Add(new ConnectionVector(1, par2, y1, y2));
                                        }
                                        else
                                        {
                                            res.Add(new ConnectionVector(0, par2, y1, y2));
                                        }
                                    }
                                    else
                                    {
                                        res.Add(new ConnectionVector(par1, par2, y1, y2));
                                    }
                                }
                            }
                        }
                    }
                }

            }

            return res;
        }
        /// <summary>
        /// Flattens the curve into line pieces with a 0.1 tolerance and indexes them in the grid.
        /// The extents are grown by 0.1 so that the 0.1 query boxes around points near the curve's
        /// outer edge still fall inside the grid.
        /// </summary>
        private static void CreateGrid(CompCurve c1, GeometryGrid3d<Line3d> grid)
        {
            Extents3d ext = new Extents3d();
            List<Point3D> pl = c1.Flatten2(0.1);
            List<Line3d> sl = new List<Line3d>();
            for (int i = 1; i < pl.Count; i++)
            {
                Line3d l = new Line3d(pl[i - 1].X, pl[i - 1].Y, pl[i - 1].Z, pl[i].X, pl[i].Y, pl[i].Z);
                ext.Append(l.Extents);
                sl.Add(l);
            }
            ext.Offset(0.1);
            grid.Reset(ext, 100);
            foreach (Line3d l in sl)
                grid.Add(l);
        }

        /// <summary>
        /// Does nothing when the user has ordered the connections by hand. Non-ruled cuts and
        /// top-only blocks are only sorted and thinned. Ruled cuts with a bottom curve are fully
        /// normalised, which needs at least one connection because the first one is pinned to the
        /// top start.
        /// </summary>
        public void UpdateConnections()
        {
            if (Settings.ManuallySortedConnections)
                return;

            if (Settings.CutType != CuttingType.Ruled || BotCurve == null)
            {
                SortConnectionsTop();
                return;
            }

            Connections[0].TopParam = 0;
            Connections[0].TopPos = new Point3D(TopCurve.StartPoint.X, TopCurve.StartPoint.Y, TopCurve.StartPoint.Z);
            UpdateConnectionsClosed();
        }

        private void SortConnectionsTop()
        {
            Connections.Sort();
            RemoveDuplicates();
        }

        /// <summary>
        /// Pins the first connection to the top start and moves the bottom seam to its bottom
        /// parameter, so that connection becomes (0,0). It then recomputes every bottom parameter
        /// from its stored position on the reseamed curve.
        /// </summary>
        private void UpdateConnectionsClosed()
        {
            Connections[0].TopParam = 0;
            Connections[0].TopPos = new Point3D(TopCurve.StartPoint.X, TopCurve.StartPoint.Y, TopCurve.StartPoint.Z);
            BotCurve.ChangeStart(Connections[0].BotParam);

            foreach (ConnectionVector c in Connections)
            {
                c.BotParam = BotCurve.Param(c.BotPos);

                // On a closed curve, parameter 1 is the same point as 0, so end values are folded
                // to 0 before sorting; open curves keep their end value.
                if (c.TopParam >= 1)
                {
                    if (TopCurve.Closed)
                        c.TopParam = 0;
                }

                if (c.BotParam >= 1)
                {
                    if (BotCurve.Closed)
                        c.BotParam = 0;
                }
            }

            Connections.Sort();
            RemoveDuplicates();

            // A connection at top 0 whose bottom parameter is larger than the next one's would
            // make the bottom run backwards, so on a closed top curve it is moved to the end (top
            // 1) and the list is sorted again. The index reset restarts the scan on the reordered
            // list.
            for (int i = 0; i < Connections.Count - 1; i++)
            {
                ConnectionVector c = Connections[i];
                if (c.TopParam <= 0 && c.BotParam > Connections[i + 1].BotParam && TopCurve.Closed)
                {
                    c.TopParam = 1;
                    Connections.Sort();
                    i = 0;
                }
            }

            Connections.Sort();
            // The reverse case for the bottom curve: a bottom parameter of 0 that follows a
            // positive one is read as the end of a closed bottom curve and set to 1.
            for (int i = 1; i < Connections.Count; i++)
            {
                ConnectionVector c = Connections[i];
                ConnectionVector p = Connections[i - 1];
                if (c.BotParam <= 0 && p.BotParam > 0 && BotCurve.Closed)
                {
                    c.BotParam = 1;
                }
            }

            // With both curves closed, an explicit end-to-end connection closes the loop before
            // the final sort and thinning.
            if (TopCurve.Closed && BotCurve.Closed)
                Connections.Add(new ConnectionVector(1, 1, TopCurve.EndPoint, BotCurve.EndPoint));
            Connections.Sort();
            RemoveDuplicates();
        }

        /// <summary>
        /// Walks the list in its current order and compares each connection with the last one kept.
        /// Ruled connections stay when either parameter differs by more than 1e-06. Other
        /// connections stay when their top parameter moves or their direction turns by more than
        /// 0.5 degree. When acc is positive and the gap along the top curve exceeds acc, only the
        /// direction test counts. Example: acc 2, length 100, parameter gap 0.05 gives 5 &gt; 2, so
        /// the connection is kept only if it turns more than 0.5 degree.
        /// </summary>
        public void RemoveDuplicates(double acc = 0)
        {
            if (Connections.Count == 0)
                return;

            double totalLen = TopCurve.Length;
            List<ConnectionVector> newconnections = new List<ConnectionVector>();
            newconnections.Add(Connections[0]);
            for (int i = 1; i < Connections.Count; i++)
            {
                ConnectionVector last = newconnections[newconnections.Count - 1];
                ConnectionVector curr = Connections[i];
                double dif1 = Math.Abs(curr.TopParam - last.TopParam);

                // Whether the last kept connection is ruled selects the test, not the current one.
                if (last.Ruled)
                {
                    double dif2 = Math.Abs(curr.BotParam - last.BotParam);
                    if (dif1 > 1e-06 || dif2 > 1e-06)
                        newconnections.Add(curr);
                }
                else
                {
                    double angle = Vector3D.AngleBetween(last.Dir, curr.Dir);
                    if (acc > 0 && Math.Abs(dif1 * totalLen) > acc)
                    {
                        if (angle > 0.5 * BevAPI.DegToRad)
                            newconnections.Add(curr);
                    }
                    else if (dif1 > 1e-06 || angle > 0.5 * BevAPI.DegToRad)
                        newconnections.Add(curr);
                }
            }

            // Goes through the Connections setter, so the thinned list replaces whichever list the
            // current cut type selects.
            Connections = newconnections;
        }

        public void AutoLeads()
        {
        }

        /// <summary>
        /// Picks the kerf side from the side on which the lead-in lies. The normal is the cross
        /// product of the sub curve's start tangent and the first cut's tangent. A lead-in
        /// direction with a negative dot product against it, beyond 1e-06, selects Right; otherwise
        /// Left. mFirstCut must already be set.
        /// </summary>
        public void AutoCompensation()
        {
            Point3D p0 = (Point3D) SubCurve.StartPoint.Clone();
            Vector3D v1 = (Vector3D)SubCurve.StartTangent().Clone();
            Vector3D v2 = (Vector3D)mFirstCut.StartTangent.Clone();
            v1.Normalize();
            v2.Normalize();

            Vector3D v3 = Vector3D.Cross(v1, v2);
            v3.Normalize();

            Point3D p1 = p0 + Settings.Leads.LeadinVector;
            Vector3D v4 = new Vector3D(p0, p1);
            v4.Normalize();

            if (Vector3D.Dot(v4, v3) < -1.0e-06)
            {
                Settings.Kerf = KerfType.Right;
            }
            else
            {
                Settings.Kerf = KerfType.Left;
            }
        }
    }
}
