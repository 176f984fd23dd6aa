/*
 * Places a ToolPathBlock, which is kept in the viewport's block table under BlockName, into the
 * drawing as a block reference. The block holds the settings and geometry in block-local
 * coordinates. This class applies its own Transformation to that data on the way out and the
 * inverse transformation on the way in. The static Create methods build a block, recalculate it
 * with an identity transformation, add it to BevAPI.Viewport and return a reference with an
 * identity transformation. Most members look the block up by name in BevAPI.Viewport, so the block
 * must be registered there before anything else is read. Only Rapid, Slave, Position,
 * DefaultRapidZ and HeadPos belong to the reference itself.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.Genamo;
using System.Windows.Forms;


namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// This is the entity containing the tool path.
    /// You should never override any of the methods or other members
    /// since the entity only passes through the API and is the actual
    /// tool path in the drawing
    /// </summary>
    public class EntityToolPath : BlockReference, ISupportDoubleClick
    {
        #region public members

        public bool Slave;
        /// <summary>
        /// Rapid-move polyline kept in world terms on the reference. TransformBy moves it with the
        /// reference and Clone deep-copies it. When it is null or has no points, Recalculate fills
        /// in DefaultRapidZ instead.
        /// </summary>
        public RapidPoly Rapid;
        public List<HeadAdjustPos> HeadPos;
        
        /// <summary>
        /// Settings live on the shared block, so every reference with the same BlockName reads and
        /// writes the same object. The lookup uses "as", so a name that maps to another block type
        /// gives null and fails on member access.
        /// </summary>
        public ToolPathSettings Settings
        {
            get
            {
                ToolPathBlock tpb = BevAPI.Viewport.Blocks[this.BlockName] as ToolPathBlock;
                return tpb.Settings;
            }
            set
            {
                ToolPathBlock tpb = BevAPI.Viewport.Blocks[this.BlockName] as ToolPathBlock;
                tpb.Settings = value;
            }
        }

        /// <summary>
        /// This is a data point for an offset from the origin. Origin is at position [0,0,thickness]
        /// </summary>
        public DataPoint DataPoint
        {
            // Returns a new world-space copy of the block's local point, or null when the block
            // has none.
            get
            {
                if (GetBlock().DP == null)
                {
                    return null;
                }
                DataPoint dp = new DataPoint(GetBlock().DP);
                dp.TransformBy(Transformation);
                return dp;
            }
            set
            {
                // The caller's object is moved in place to block coordinates and then stored. For
                // example, with a reference translated by (10,0,0), a world point (15,2,0) is
                // stored as (5,2,0).
                DataPoint dp = value;
                if (dp == null)
                {
                    GetBlock().DP = dp;
                }
                else
                {
                    // Clone before Invert so that the reference's own Transformation is not
                    // inverted.
                    var inverted = (Transformation)Transformation.Clone();
                    inverted.Invert();
                    dp.TransformBy(inverted);
                    GetBlock().DP = dp;
                }
            }
        }

        /// <summary>
        /// Uses the same local/world scheme as DataPoint. OnDoubleClick returns early when this is
        /// non-null.
        /// </summary>
        public DataPoint MeasurePoint
        {
            get
            {
                if (GetBlock().MeasurePoint == null)
                {                    
                    return null;
                }
                DataPoint dp = new DataPoint(GetBlock().MeasurePoint);
                dp.TransformBy(Transformation);
                return dp;
            }
            set
            {
                DataPoint dp = value;
                if (dp == null)
                {
                    GetBlock().MeasurePoint = dp;
                }
                else
                {
                    var inverted = (Transformation)Transformation.Clone();
                    inverted.Invert();
                    dp.TransformBy(inverted);
                    GetBlock().MeasurePoint = dp;
                }
            }
        }

        /// <summary>
        /// -1 means no position has been assigned.
        /// </summary>
        public int Position = -1; //optional position on the short list
        /// <summary>
        /// Negative values mean unset. TransformBy only moves a value of 0 or more, and Recalculate
        /// assigns BevAPI.ZMaxMovement when no rapid points exist.
        /// </summary>
        public double DefaultRapidZ = -1;

        #endregion

        #region public constructors

        //copy from a blockreference that is associated with EntityToolPath Block
        public EntityToolPath(BlockReference tp, Bev5xViewport vp) : base(tp)
        {
            ToolPathBlock tpb = vp.Blocks[this.BlockName] as ToolPathBlock;
        }
        public EntityToolPath(BlockReference tp) : base(tp)
        {
            ToolPathBlock tpb = BevAPI.Viewport.Blocks[this.BlockName] as ToolPathBlock;            
        }
        
        //this should be used for all normal toolpaths
        public EntityToolPath(Transformation t, string blockname) : base(t, blockname)
        {
            // New references start red with entity colouring. DrawSelected switches this later.
            Color = System.Drawing.Color.Red;
            ColorMethod = colorMethodType.byEntity;
        }

        /// <summary>
        /// The copy constructor resolves the block through BevAPI.Viewport, so the clone shares the
        /// same block, settings and curves. Only the per-reference fields are copied, and Rapid is
        /// deep-copied so moving the clone leaves the original's rapid alone.
        /// </summary>
        public override object Clone()
        {
            EntityToolPath tpe = new EntityToolPath(this);
            tpe.Position = Position;
            tpe.Slave = Slave;
            if (Rapid != null)
            {
                tpe.Rapid = new RapidPoly(Rapid);
            }
            tpe.DefaultRapidZ = DefaultRapidZ;
            return tpe;
        }

        public override void TransformBy(Transformation transform)
        {
            base.TransformBy(transform);
            if (Rapid != null)
            {
                Rapid.Transform(transform);
            }
            // The height is treated as the point (0,0,z) and only its new Z is kept. A translation
            // by (0,0,5) turns 20 into 25, while a rotation about Z leaves it unchanged.
            if (DefaultRapidZ >= 0)
            {
                Point3D p = new Point3D(0, 0, DefaultRapidZ);
                p.TransformBy(transform);
                DefaultRapidZ = p.Z;
            }
        }

        #endregion

        //Create
        public static EntityToolPath Create(PartPoly pp, double thickness)
        {
            // Builds a single-contour tool path. The top curve lies at z = thickness, the sub
            // curve is a clone of it and there is no bottom curve, with a Dynamic cut and
            // ToolToPlane engagement.
            string name = Languages.Language.lang.newtoolpath;
            EntityContour top = new EntityContour(BevAPI.Poly2dToCurve(pp.ToPoly(), thickness));
            EntityContour sub = (EntityContour)top.Clone();
            EntityContour bot = null;

            ToolPathSettings settings = new ToolPathSettings();
            settings.CutType = CuttingType.Dynamic;
            settings.Engagement.Mode = EngagementType.ToolToPlane;
            ToolPathBlock block = new ToolPathBlock(name, sub, top, bot, settings, true);
            
            block.Connections.Clear();
            double len = pp.Length;
            double cur = 0;
            // Adds one connection per node. Its sync is the length travelled up to that node
            // divided by the total length. For example, with arcs of 3 and 1 the three nodes get
            // syncs 0, 0.75 and 1.
            for (int i = 0; i < pp.NodeCount; i++)
            {
                if (i > 0)
                {
                    cur += pp.Arc(i - 1).Length;
                }
                PartPoint d = pp[i];
                double sync = cur / len;
                Point3D tip = new Point3D(d.X, d.Y, thickness);
                // The tool direction comes from the node, and the tip is lifted to the top height.
                Vector3D v = new Vector3D(d.ToolDir.x, d.ToolDir.y, d.ToolDir.z);
                block.Connections.Add(new ConnectionVector(sync, tip, v, 0));
            }
            // Set on the same settings object that the block was built with and that Recalculate
            // receives.
            settings.ManuallySortedConnections = true;
            block.Recalculate(settings, new Transformation(1), false);
            // The block must be registered before the reference is built, because the reference
            // and its Name setter find the block by name in the viewport.
            BevAPI.Viewport.Add(block, block.BlockName);
            return new EntityToolPath(new Transformation(1), block.BlockName) {Name = name };
            
        }

        //Create
        public static EntityToolPath Create(PartPoly tpl, PartPoly bpl, double thickness)
        {
            // Builds a ruled tool path between a top polyline at z = thickness and a bottom
            // polyline at z = 0. Nodes are paired by index, so bpl needs at least as many nodes as
            // tpl.
            string name = Languages.Language.lang.newtoolpath;
            EntityContour top = new EntityContour(BevAPI.Poly2dToCurve(tpl.ToPoly(), thickness));
            EntityContour sub = (EntityContour)top.Clone();
            EntityContour bot = new EntityContour(BevAPI.Poly2dToCurve(bpl.ToPoly(),0));
            
            ToolPathSettings settings = new ToolPathSettings();
            settings.CutType = CuttingType.Ruled;
            settings.Engagement.Mode = EngagementType.TopToPlane;
            ToolPathBlock block = new ToolPathBlock(name,sub,top,bot,settings,false);

            block.Connections.Clear();
            double tlen = 0;
            double blen = 0;
            double tlenmax = tpl.Length;
            double blenmax = bpl.Length;
            for (int i = 0; i < tpl.NodeCount; i++)
            {
                if (i > 0)
                {
                    tlen += tpl.Arc(i - 1).Length;
                    blen += bpl.Arc(i - 1).Length;
                }
                // Each side gets its own length fraction. With a top length of 10 and a bottom
                // length of 8, first arcs of 5 and 4 give 0.5 on both sides.
                double tsync = tlen / tlenmax;               
                Point3D topTip = new Point3D(tpl[i].X, tpl[i].Y, thickness);
                double bsync = blen / blenmax;               
                Point3D botTip = new Point3D(bpl[i].X, bpl[i].Y, 0);
                block.Connections.Add(new ConnectionVector(tsync, bsync, topTip, botTip));
            }
            settings.ManuallySortedConnections = true;
            block.Recalculate(settings, new Transformation(1), false);
            BevAPI.Viewport.Add(block, block.BlockName);
            return new EntityToolPath(new Transformation(1), block.BlockName) { Name = name };
        
        }

        /// <summary>
        /// Builds a stop tool path at a point. The conditional flag is passed straight to the
        /// block.
        /// </summary>
        public static EntityToolPath Create(string name, Point3D stop, bool conditional)
        {
            ToolPathBlock block = new ToolPathBlock(name, stop, conditional);
            block.Recalculate(block.Settings, new Transformation(1), false);
            BevAPI.Viewport.Add(block, block.BlockName);
            return new EntityToolPath(new Transformation(1), block.BlockName) { Name = name };

        }

        /// <summary>
        /// Builds a measure-point tool path, named after the data point.
        /// </summary>
        public static EntityToolPath CreateMeasurePoint(DataPoint mp)
        {
            ToolPathBlock block = new ToolPathBlock(mp);
            block.Recalculate(block.Settings, new Transformation(1), false);
            BevAPI.Viewport.Add(block, block.BlockName);
            return new EntityToolPath(new Transformation(1), block.BlockName) { Name = mp.name };

        }

        /// <summary>
        /// Builds from ready-made contours and settings. Unlike the polyline overloads, it adds no
        /// connections here.
        /// </summary>
        public static EntityToolPath Create(string name, EntityContour sub, EntityContour top, EntityContour bot, ToolPathSettings settings)
        {
            ToolPathBlock tpb = new ToolPathBlock(name, sub, top, bot, settings, true);
            tpb.Recalculate(settings, new Transformation(1), false);
            BevAPI.Viewport.Add(tpb, tpb.BlockName);
            return new EntityToolPath(new Transformation(1), tpb.BlockName) { Name = name };
        }

        #region Public Methods

        //convert to Block
        public ToolPathBlock GetBlock(Bev5xViewport vp = null)
        {
            if (vp == null)
            {
                return BevAPI.Viewport.Blocks[this.BlockName] as ToolPathBlock;
            }
            else
            {
                return vp.Blocks[this.BlockName] as ToolPathBlock;
            }            
        }

        //convert to Block
        public static EntityToolPath ConvertToMaster(EntityToolPath t)
        {
            // Copies the block into a new registered block so that the returned reference no
            // longer shares data with t. The transformation is cloned, and the initializer writes
            // Settings and then Name into the new block.
            ToolPathBlock tpb = new ToolPathBlock(BevAPI.Viewport.Blocks[t.BlockName] as ToolPathBlock);
            BevAPI.Viewport.Add(tpb, tpb.BlockName);
            return new EntityToolPath((Transformation)t.Transformation.Clone(), tpb.BlockName) { Settings = tpb.Settings, Name = t.Name };
        }

        #endregion

        public Point3D CalcToolPos(Line l)
        {
            // The line is passed to the block without any transformation applied.
            return GetBlock().CalcToolPos(l);
        }
        
        public List<List<Line>> Recalculate(bool fordisplay = false, List<List<PrepCut3d.Point3DVec>> lines3d = null)
        {
            // Falls back to the machine's maximum Z movement as rapid height when there are no
            // rapid points and no default height yet.
            if ((this.Rapid == null || this.Rapid.points.Count <= 0) && DefaultRapidZ<0)
            {
                Material2 mat;
                Machine2 mac;
                CamAPI.GetMatMacOrDefault(out mat, out mac);
                DefaultRapidZ = BevAPI.ZMaxMovement;
            }
            ToolPathBlock tpb = BevAPI.Viewport.Blocks[this.BlockName] as ToolPathBlock;
            List<List<Line>> positions3d = new List<List<Line>>();
            try
            {
                // Errors from the block are shown in a message box and swallowed. In that case an
                // empty list is returned, but the view is still regenerated.
                positions3d = tpb.Recalculate(Settings, Transformation, fordisplay, lines3d);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            // Forces the reference to be rebuilt and compiled so that changed block geometry is
            // redrawn.
            RegenMode = regenType.RegenAndCompile;
            BevAPI.Viewport.Entities.Regen();
            BevAPI.Viewport.Invalidate();   
            return positions3d;
        }

        #region Public Methods

        /// <summary>
        /// Draw selected or unselected toolpath
        /// </summary>
        /// <param name="selected"></param>
        public void DrawSelected(bool selected)
        {
            // When selected, the block's entities use their own colours. When not selected, they
            // follow the layer and the reference gets a dim colour with alpha 40.
            ToolPathBlock tp = BevAPI.Viewport.Blocks[this.BlockName] as ToolPathBlock;
            if (selected)
            {
                foreach (var entity in tp.Entities)
                {
                    entity.ColorMethod = colorMethodType.byEntity;
                }
            }
            else
            {
                foreach (var entity in tp.Entities)
                {
                    entity.ColorMethod = colorMethodType.byLayer;
                }
                Color = Color.FromArgb(40, 10, 10, 50);
            }                
        }

        public override string ToString()
        {
            // Concatenates the name, the localized word and Settings.Slaves + 1 with no separator.
            return Name + Languages.Language.lang.toolpath + (Settings.Slaves+1);
        }
        #endregion
        
        #region Private Methods
        
        internal void EditLeadin(bool recalc)
        {
            ToolPathBlock tpb = BevAPI.Viewport.Blocks[this.BlockName] as ToolPathBlock;
            // The reference transformation is passed so that the block can relate lead-in edits to
            // world positions.
            tpb.EditLeadin(Transformation, recalc);
        }
        internal void EditLeadout(bool recalc)
        {
            ToolPathBlock tpb = BevAPI.Viewport.Blocks[this.BlockName] as ToolPathBlock;
            tpb.EditLeadout(Transformation, recalc);
            
        }
        #endregion

        public Line FirstCut
        {
            get
            {
                // Only the world direction of the block's first cut is kept. The line is rebuilt
                // to start at LeadinPos, with the original cut length along that direction.
                Line l = (Line)(BevAPI.Viewport.Blocks[this.BlockName] as ToolPathBlock).mFirstCut.Clone();
                l.TransformBy(Transformation);
                l = new Line(LeadinPos(), LeadinPos() + l.Direction);
                return l;
            }
        }

        public Line LastCut
        {
            get
            {
                // Mirrors FirstCut, starting at LeadoutPos instead.
                Line l = (Line)(BevAPI.Viewport.Blocks[this.BlockName] as ToolPathBlock).mLastCut.Clone();
                l.TransformBy(Transformation);
                l = new Line(LeadoutPos(), LeadoutPos() + l.Direction);
                return l;
            }
        }

        public double StartC
        {
            get
            {
                // A rotation is computed from the cut only in six-axis mode when a tube axis
                // exists. Otherwise the fixed SixAxisRot is returned.
                if (Settings.SixAxis && Tube5XForm.Axis != null)
                {
                    return CRot(FirstCut);
                }
                return Settings.SixAxisRot;
            }
        }

        public double EndC
        {
            get
            {
                if (Settings.SixAxis && Tube5XForm.Axis != null)
                {
                    return CRot(LastCut);
                }
                return Settings.SixAxisRot;
            }
        }

        /// <summary>
        /// Computes the rotation about the tube axis for the line's start point, then corrects it
        /// for the head tilt limit. Tube5XForm.Axis must not be null; StartC and EndC check this
        /// before calling.
        /// </summary>
        public double CRot(Line l)
        {
            Machine2 mac;
            Material2 mat;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            var tsp = Tube5XForm.Axis;
            Point3D pp = l.StartPoint;
            // Points from EndPoint to StartPoint, and is used as the tool direction for the tilt
            // correction.
            Vector3D ve = new Vector3D(l.EndPoint, l.StartPoint);
            Vector3d ve2 = new Vector3d(ve.X, ve.Y, ve.Z);
            //calc japanese angle
            double r = PrepCut3d.CalcTubeRot(new Line3d(tsp.StartPoint.X, tsp.StartPoint.Y, tsp.StartPoint.Z, tsp.EndPoint.X, tsp.EndPoint.Y, tsp.EndPoint.Z), new Point3d(pp.X, pp.Y, pp.Z));

            //adjust for maximum head z-movability
            r += PrepCut3d.ModifyAxisTilt(new Point3d(tsp.StartPoint.X, tsp.StartPoint.Y, tsp.StartPoint.Z), new Vector3d(tsp.Direction.X, tsp.Direction.Y, tsp.Direction.Z), mac.HeadMaxTilt, ve2, r, Settings.SixAxisMinimizeTilt);
            // An angle equal to -2π under Calc.Equals is snapped to 0 before normalization.
            if (Calc.Equals(r, -2 * Math.PI))
            {
                r = 0;
            }
            r = Calc.NormalizeAngleSide(r);
            return r;
        }

        public Line GetLeadinLine()
        {
            ToolPathBlock block = BevAPI.Viewport.Blocks[this.BlockName] as ToolPathBlock;
            // The point is cloned so that adding the lead-in vector does not move the block's sub
            // curve.
            Point3D p1 = (Point3D)block.SubCurve.StartPoint.Clone();
            // Built in block coordinates and then moved to world as a whole.
            Line l = new Line(p1, p1 + block.Settings.Leads.LeadinVector);
            l.TransformBy(Transformation);
            return l;
        }

        public Arc LeadinArc()
        {
            // Null when the block has no lead-in arc. Otherwise the arc is moved to world.
            Arc a = (BevAPI.Viewport.Blocks[this.BlockName] as ToolPathBlock).LeadinArc();
            if (a == null)
            {
                return null;
            }
            a.TransformBy(this.Transformation);
            return a;
        }
        public Arc LeadoutArc()
        {
            Arc a = (BevAPI.Viewport.Blocks[this.BlockName] as ToolPathBlock).LeadoutArc();
            if (a == null)
            {
                return null;
            }
            a.TransformBy(this.Transformation);
            return a;
        }

        public Point3D LeadinPos()
        {
            Point3D p = (BevAPI.Viewport.Blocks[this.BlockName] as ToolPathBlock).LeadinPos();
            p.TransformBy(Transformation);
            return p;
        }

        public Vector3D LeadinVec()
        {
            // Cloned so that the shared settings vector is not transformed.
            Vector3D p = (Vector3D)Settings.Leads.LeadinVector.Clone();
            p.TransformBy(Transformation);
            return p;
        }

        public Vector3D LeadoutVec()
        {
            Vector3D p = (Vector3D)Settings.Leads.LeadoutVector.Clone();
            p.TransformBy(Transformation);
            return p;
        }

        /// <summary>
        /// When Leadin is 0, the vector points against the first cut. Otherwise it is the lead-in
        /// plane normal moved to world. A negative l uses Settings.Leads.Approach, so with the
        /// default -1 and an Approach of 5 the result has length 5.
        /// </summary>
        public Vector3D ApproachVector(double l=-1)
        {
            Vector3D p = (Vector3D)Settings.Leads.LeadinPlane.AxisZ.Clone();
            if (Settings.Leads.Leadin == 0)
            {
                p = FirstCut.Direction;
                p.Negate();
            }
            else
            {
                p.TransformBy(Transformation);
            }
            if (l < 0)
            {
                p.Length = Settings.Leads.Approach;
            }
            else
            {
                p.Length = l;
            }
            return p;
        }
        /// <summary>
        /// Mirrors ApproachVector, using the lead-out plane, the last cut and
        /// Settings.Leads.Retract.
        /// </summary>
        public Vector3D RetractVector(double l=-1)
        {
            Vector3D p = (Vector3D)Settings.Leads.LeadoutPlane.AxisZ.Clone();
            if (Settings.Leads.Leadout == 0)
            {
                p = LastCut.Direction;
                p.Negate();
            }
            else
            {
                p.TransformBy(Transformation);
            }
            if (l<0)
            {
                p.Length = Settings.Leads.Retract;
            }
            else
            {
                p.Length = l;
            }            
            return p;
        }

        public Point3D LeadoutPos()
        {
            Point3D p = (BevAPI.Viewport.Blocks[this.BlockName] as ToolPathBlock).LeadoutPos();
            p.TransformBy(Transformation);
            return p;
        }

        internal void AutoKerf()
        {
            // Nothing is recalculated here, unlike in AutoLeads.
            GetBlock().AutoCompensation();
        }

        internal void AutoLeads()
        {
            GetBlock().AutoLeads();
            // Rebuilds and redraws after the leads change.
            Recalculate();
        }

        /// <summary>
        /// Need to implement ISupportDoubleClick for this to work
        /// </summary>
        public void OnDoubleClick()
        { 
            //nothing can be done with measurepoints yet
            if (MeasurePoint != null)
            {
                // Measure-point tool paths ignore double clicks.
                return;
            }

            Selected = true;
            if (MeasurePoint != null)
            {
                MeasurePointEvent.EditMeasurePoint(this);
                BevAPI.ClearSelection();
            }
            else
            {
                // Runs the command named by the localized settings string on the now-selected
                // reference.
                BevAPI.MainForm.RunCommand(Languages.Language.lang.settings);
            }
        }

        #region internal methods

        internal CompCurve GetSubcurve()
        {
            // Works on a copy so that the block's own sub curve is not moved.
            CompCurve cc = new CompCurve(GetBlock().SubCurve);
            cc.Transform(Transformation);
            return cc;
        }

        public bool IsSubcurveClosed()
        {
            // Closedness does not depend on the transformation, so the block curve is read
            // directly.
            return GetBlock().SubCurve.Closed;
        }

        internal void AutoNormalCut(List<Entity> ents = null)
        {
            GetBlock().AutoNormalCut(Transformation, ents);
		}

        internal void AutoNormalCutNew(List<Entity> ents = null)
        {
            // The first value is half a degree converted to radians.
            GetBlock().AutoNormalCutNew(Transformation, ents, 0.5*Math.PI/180, 8);
        }

        public string Name
        {
            // Stored in the block's settings, so all references to the block share one name.
            get { return Settings.Name; }
            set { Settings.Name = value; }
        }

        public Point3D StopPos
        {
            get
            {
                // The stop position is the world lead-in position.
                return ((Point3D)LeadinPos().Clone());
            }
            set
            {
                // The caller's point is changed in place to block coordinates before UpdateStop.
                Point3D p = value;
                Transformation t = (Transformation)Transformation.Clone();
                t.Invert();
                p.TransformBy(t);
                GetBlock().UpdateStop(p);
            }
        }



        /// <summary>
        /// Returns the first curve (sub curve of a contour is the left of the first rim) of the entity translated into world coordinates.
        /// </summary>
        /// <returns></returns>
        public Poly3D GetSubCurvePoly3d()
        {
            ToolPathBlock tpb = GetBlock();
            if (tpb.SubCurve == null)
            {
                // Null when the block has no sub curve. Otherwise the curves of a transformed copy
                // are joined with a tolerance of 0.0001.
                return null;
            }
            CompCurve cc = new CompCurve(tpb.SubCurve);
            cc.Transform(Transformation);
            return new Poly3D(cc.curves, 0.0001);                        
        }

        public List<Point3D> GetBottomVertices()
        {
            ToolPathBlock tpb = GetBlock();
            if (tpb.BotCurve == null)
            {
                return null;
            }
            CompCurve cc = new CompCurve(tpb.BotCurve);
            cc.Transform(Transformation);
            // The vertex density follows the viewport's current visual refinement deviation.
            return cc.Flatten2(BevAPI.Viewport.GetVisualRefinementDeviation());
        }

        internal Vector3D TransformVectorToBlock(Vector3D dir)
        {
            // Transforming a line from the origin and taking the difference of its ends cancels
            // the translation part. For example, under a translation by (10,0,0), the vector
            // (1,0,0) maps to ends (-10,0,0) and (-9,0,0), which still gives (1,0,0).
            Line l2 = new Line(0, 0, 0, dir.X, dir.Y, dir.Z);
            Transformation t2 = (Transformation)Transformation.Clone();
            t2.Invert();
            l2.TransformBy(t2);
            return new Vector3D(l2.StartPoint, l2.EndPoint);
        }

        internal Vector3D TransformVectorToWorld(Vector3D dir)
        {
            // Uses the same origin-line method as TransformVectorToBlock, but with the forward
            // transformation.
            Line l2 = new Line(0, 0, 0, dir.X, dir.Y, dir.Z);
            Transformation t2 = (Transformation)Transformation.Clone();
            l2.TransformBy(t2);
            return new Vector3D(l2.StartPoint, l2.EndPoint);
        }

        internal ICurve TopICurve()
        {
            // Returns a world-space Eyeshot CompositeCurve, rather than the CompCurve that
            // TopCurve returns.
            CompositeCurve cp = GetBlock().TopCurve.ToCompositeCurve();
            cp.TransformBy(Transformation);
            return cp;
        }

        internal CompCurve SubCurve()
        {
            CompCurve cc = new CompCurve(GetBlock().SubCurve);
            cc.Transform(Transformation);
            return cc;
        }

        internal CompCurve TopCurve()
        {
            CompCurve cc = new CompCurve(GetBlock().TopCurve);
            cc.Transform(Transformation);
            return cc;
        }

        internal CompCurve BotCurve()
        {
            ToolPathBlock tpb = GetBlock();
            if (tpb.BotCurve == null)
            {
                // Null when the block has no bottom curve.
                return null;
            }
            CompCurve cc = new CompCurve(tpb.BotCurve);
            cc.Transform(Transformation);
            return cc;
        }

        internal void ChangeStartPos(Point3D cp)
        {
            // The caller's point is converted in place to block coordinates before the sub start
            // is changed.
            Transformation t = (Transformation)Transformation.Clone();
            t.Invert();
            cp.TransformBy(t);
            GetBlock().ChangeSubStart(cp);
        }

        internal void Reverse()
        {
            GetBlock().Reverse();
        }

        internal void SetLeadInAngle(double ang)
        {
            GetBlock().SetLeadinAngle(ang);
        }

        internal void SetLeadOutAngle(double ang)
        {
            GetBlock().SetLeadoutAngle(ang);
        }
        #endregion




    }
}
