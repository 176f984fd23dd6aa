/*
 * Places a shared part definition in a drawing through a 2D matrix and derives from that pair what
 * the drawing needs: painting, extents, regions, grips and grip drags for the name and labels,
 * collision outlines, XML storage, explode and offset. Most outputs are built in part coordinates,
 * moved by Matrix, then repeated once per matrix from Tools.ComputeGhostTransforms. The mat and
 * mac fields are filled only by DirectDraw and CollisionGeometry, yet GetAttribute, GetGripPoints,
 * SketchStretched, GetLeads and GetCutting read them, so one of those two must run first. Static
 * event handlers keep the browser and cut orders in step with added, erased and replaced parts.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using Turtle;
using System.Windows.Forms;
using System.Globalization;
using ad;

namespace Cam2d2
{
	/// <summary>
	/// Part geometry and cutting operations live in the PartInstance and its PartDef; this entity
	/// adds only placement (Matrix), ghost repetition (Tools), a StoneGUID and its own labels.
	/// Several entities may point at one PartDef, so anything written to Part.Part is seen by all
	/// of them.
	/// </summary>
	public class EntityPart : Entity, IExplodable, IOffsettable
	{
        /// <summary>
        /// Backing field for Matrix; it may hold null, but the property never hands out null.
        /// </summary>
        private Matrix2d matrix = null;
		/// <summary>
		/// The copy constructor does not duplicate this, so copies share this instance and
		/// therefore its operations list.
		/// </summary>
		public PartInstance Part;

		/// <summary>
		/// Filled by DirectDraw and CollisionGeometry through CamAPI.GetMatMacOrDefault; both stay
		/// null until one of them runs.
		/// </summary>
		private Material2 mat;
		private Machine2 mac;

		/// <summary>
		/// Wraps the definition in a new PartInstance of its own, so this entity's operations start
		/// apart from any other instance of def. A new Matrix2d is built from m rather than storing
		/// m itself.
		/// </summary>
		public EntityPart(PartDef def, Matrix2d m) : base()
		{
			Part = new PartInstance(def);
			
			Z = -1f;

            Matrix = new Matrix2d(m);
		}

		/// <summary>
		/// Does nothing unless the ColoredParts system variable is on. The colour goes onto the
		/// PartDef, so every entity placed from the same definition shows it, and the entity's own
		/// base colour is left alone.
		/// </summary>
		public override void SetColor(int col)
		{
			if (CoreAPI.SystemVariables.ColoredParts)
			{
				this.Part.Part.PartColor = ColorUtil.DORROTRAIntToColor(col);
			}
		}

        /// <summary>
        /// The getter repairs a null matrix, or one whose translation (m02 or m12) is NaN, by
        /// replacing it with a default Matrix2d and keeping that, so callers always get a matrix
        /// they can multiply. The setter turns null into the same default.
        /// </summary>
        public Matrix2d Matrix
        {
            get 
            {
                if (matrix == null)
                    matrix = new Matrix2d();
                if (double.IsNaN(matrix.m02) || double.IsNaN(matrix.m12))
                    matrix = new Matrix2d();
                return matrix; 
            }
            set { matrix = value == null ? new Matrix2d() : value; }
        }

        /// <summary>
        /// Keeps inst itself rather than wrapping a new instance, so the caller's instance and this
        /// entity share operations.
        /// </summary>
        public EntityPart(PartInstance inst, Matrix2d mat) : base()
		{
			Part = inst;
			Z = -1f;
            Matrix = new Matrix2d(mat);
		}

		/// <summary>
		/// Labels drawn on top of the part, positioned in part coordinates. Each caches its built
		/// text in l.text, which Uncache clears; the setter swaps the whole list.
		/// </summary>
		private List<PartLabel> labels = new List<PartLabel>();
		public List<PartLabel> Labels
		{
			get => labels;
			set => labels = value;
		}
        /// <summary>
        /// Copies share Part and StoneGUID with the original but get their own matrix, ToolConfig
        /// and label copies, so moving or relabelling a copy leaves the original alone.
        /// </summary>
        public EntityPart(EntityPart tocopy) : base(tocopy)
		{
			Part = tocopy.Part;
			StoneGUID = tocopy.StoneGUID;
            Matrix = new Matrix2d(tocopy.Matrix);
			Tools = new ToolConfig(tocopy.Tools);

			foreach (PartLabel l in tocopy.Labels)
			{
				Labels.Add(new PartLabel(l));
			}
		}

		/// <summary>
		/// Leaves Part null and Matrix unset; ReadFromXml fills both from the file.
		/// </summary>
		public EntityPart() : base()
		{
			Z = -1f;
		}

		/// <summary>
		/// Describes the ghost copies: ComputeGhostTransforms returns one matrix per drawn copy,
		/// and the first is treated as the real part, since DirectDraw draws labels only on that
		/// pass and Extents starts its loop after it.
		/// </summary>
		public ToolConfig Tools = new ToolConfig(1, 0, ToolDirection.LeftToRight);
        public static bool ShowRapids = true;
		/// <summary>
		/// A fresh value for each new entity that the copy constructor and the XML round trip carry
		/// over unchanged.
		/// </summary>
		public Guid StoneGUID = Guid.NewGuid();

		/// <summary>
		/// Runs once for the type, so the three handlers are attached once for the whole program
		/// however many parts exist.
		/// </summary>
		static EntityPart()
		{
			SystemEvents.OnReplaceEntity += new EventHandler<ReplaceEntityEventArgs>(OnReplaceEnt);
			SystemEvents.OnEraseEntity += new EventHandler<EraseEntityEventArgs>(OnEraseEnt);
			SystemEvents.OnAddEntity += new EventHandler<AddEntityEventArgs>(OnAddEnt);
		}

		public override string ToString()
		{
			return Part.Part.Name;
		}

		/// <summary>
		/// Keys are matched in order, so an exact key listed before the prefix test wins over it. A
		/// key starting with the prefix key is forwarded to the PartDef with its first character
		/// removed. The two flag attributes are set to true for any non-null value, a boxed false
		/// included, and only null clears them. Quantity and rotation values must be boxed ints or
		/// the casts throw. Unknown keys go to the base entity.
		/// </summary>
		public override void SetAttribute(string which, object value)
		{
			if (which == ad.ajm.ywf()) Part.Part.Quantity = (int)value;			
			else if (which == ad.ajm.tgr()) Part.Part.Name = (string)value;
            else if (which == ad.ajm.ywg()) Part.Part.Customer = (string)value;
			else if (which == ad.ajm.ywh()) Part.Part.UseHoles = value != null;
			else if (which == ad.ajm.eck()) Part.Part.Mirror = value != null;
			else if (which == ad.ajm.ywi()) Part.Part.Rot = (NestCNSMelbelia.RotSteps)(int)value;
            else if (which.StartsWith(ad.ajm.dtz()))
                Part.Part.SetAttribute(which.Substring(1), value);
            else if (which == ad.ajm.ywj()) Part.Part.User1 = (string) value;
            else if (which == ad.ajm.ywk()) Part.Part.User2 = (string)value;
            else if (which == ad.ajm.ywl()) Part.Part.User3 = (string)value;
            else if (which == ad.ajm.ywm()) Part.Part.User4 = (string)value;
            else if (which == ad.ajm.ywn()) Part.Part.User5 = (string)value;
            else base.SetAttribute(which, value);
		}

		/// <summary>
		/// Reads mostly from the shared PartDef. The area key scales the Original outline's area by
		/// 1e-6, so 2,000,000 gives 2.0. The weight key multiplies area, density and thickness by
		/// 1e-9 using the mat field, e.g. 1,000,000 × 7.85 × 10 × 1e-9 = 0.0785; mat is null until
		/// DirectDraw or CollisionGeometry has run. Prefixed keys go to the PartDef without their
		/// first character; unknown keys fall to the base.
		/// </summary>
		public override object GetAttribute(string which)
		{
            if (which == ad.ajm.ywf()) return Part.Part.Quantity;
			else if (which == ad.ajm.tgr()) return Part.Part.Name;
			else if (which == ad.ajm.ywo()) return Part.Part.Original.Area * 1e-6;
			else if (which == ad.ajm.ywp()) return Part.Part.Original.Area * mat.Density * mat.Thickness * 1e-9;
			else if (which == ad.ajm.kop()) return Part.Part.guid.ToString();
			else if (which == ad.ajm.icg()) return Part.Part.DBID;
            else if (which == ad.ajm.ywg()) return Part.Part.Customer;
            else if (which == ad.ajm.ywq()) return Tools.Distance;
			else if (which == ad.ajm.mii()) return Tools.Mask;
			else if (which == ad.ajm.ywr()) return this.ZeroPoint;
            else if (which == ad.ajm.ywj()) return Part.Part.User1;
            else if (which == ad.ajm.ywk()) return Part.Part.User2;
            else if (which == ad.ajm.ywl()) return Part.Part.User3;
            else if (which == ad.ajm.ywm()) return Part.Part.User4;
            else if (which == ad.ajm.ywn()) return Part.Part.User5;
			else if (which == ad.ajm.yws())
			{
				// Hands out transformed copies, so callers get attached objects in drawing space
				// while the definition's own list keeps part coordinates.
				List<Entity> ents = Part.Part.AttachedObjects;
				List<Entity> attach = new List<Entity>();
				foreach (Entity e in ents)
				{
					Entity t = e.Copy();
					t.Transform(Matrix);
					attach.Add(t);
				}
				return attach;
			}
            else if (which.StartsWith(ad.ajm.dtz()))
                return Part.Part.GetAttribute(which.Substring(1));
			return base.GetAttribute(which);
		}

		/// <summary>
		/// Only for plasma machines and non-void parts whose stored OptimizeDiameter is positive.
		/// The definition is re-optimized for the largest current tool when that tool is larger
		/// than the stored value or Calc.Equals, given 0.5 as third argument, reports them
		/// different; stored 2.0 with a tool of 2.3 always re-optimizes. Afterwards every
		/// EntityPart in model space sharing this PartDef, this one included, loses its operations
		/// and leaves its cut order, since its old cuts were made for the old geometry.
		/// </summary>
		public void ReoptimizePlasmaPart(Material2 mat, Machine2 mac)
		{
			if (mac.Type == MachineType.PLASMA && !Part.Part.VoidPart)
			{
				double cond = Part.Part.OptimizeDiameter;
				double toolD = CamAPI.MaxToolDiameter();
				if (cond > 0)
				{
					if ((toolD>cond || !Calc.Equals(toolD,cond,0.5)))
					{
						Part.Part.OptimizeDiameter = toolD;
						Part.Part.ReOptimize();						
						Part.Part.Uncache();						

						// Walks the whole model space and matches by PartDef reference, not by
						// entity.
						CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data,
							delegate(LinkListNode<Entity> ent)
							{
								if (ent.Data is EntityPart)
								{
									EntityPart ePart = ent.Data as EntityPart;
									if (ePart.Part.Part == this.Part.Part)
									{	
										ePart.Part.OperationsClear();

                                        var cut = CamAPI.CutOrderOfPart(ent);
                                        if (cut != null)
                                        {
                                            var cuto = cut.Data as EntityCutOrder;
                                            for (int i = 0; i < cuto.Nodes.Count; i++)
                                            {
                                                if (cuto.Nodes[i].Part == ePart)
                                                {
                                                    // An order left with no nodes is erased from the
                                                    // drawing.
                                                    cuto.Nodes.RemoveAt(i);
                                                    if (cuto.Nodes.Count <= 0)
                                                    {
                                                        CoreAPI.CurrentDrawing.EraseEntity(cut);
                                                    }
                                                }
                                            }
                                        }
									}
								}								
							}
							);
					}					
				}				
			}
		}

        /// <summary>
        /// LabelDirection picks the orientation. 0: position moved by matrix, text horizontal in
        /// the drawing whatever the part's rotation. 1: the same at 90 degrees. 2: text built at
        /// the label's local position with its own Angle, then the whole text is moved by matrix so
        /// it turns with the part. Values above 2 also transform the finished text but start from
        /// angle 0. The text is centred on its position in both axes.
        /// </summary>
        internal EntityText GetLabelTextEntity(PartLabel l, Machine2 mac, Matrix2d matrix)
        {
            Point2d pos = new Point2d(l.LabelPos);
            if (mac.LabelDirection < 2)
            {
                pos.Transform(matrix);
            }
            double height = l.GetHeight(mac.LabelHeight);
            double angle = 0.0;
            if (mac.LabelDirection == 1)
            {
                angle = Calc.PI / 2.0;
            }
            if (mac.LabelDirection == 2)
            {
                angle = l.Angle;
            }
            EntityText et = new EntityText(mac.LabelFont, l.LabelName,
                pos, angle, height);
            et.XJustify = TextJustify.Center;
            et.YJustify = TextJustify.Center;
            if (mac.LabelDirection >= 2)
            {
                et.Transform(matrix);
            }
            return et;
        }

		/// <summary>
		/// Returns the area the current Geometry covers beyond the Original outline, both placed by
		/// Matrix. Both regions are flattened with tolerance 0.001 before ClipperBoolean.Subtract.
		/// </summary>
		public Region2d CalcDiff()
		{
			Region2d reg = new Region2d();
			Region2d origReg = new Region2d();
			foreach (PartPoly ply in Part.Part.Geometry)
			{
				reg.Add(ply.ToPoly());
			}
			foreach (Poly2d ply in Part.Part.Original)
			{
				origReg.Add(ply.ToPoly());
			}
			reg.Transform(Matrix);
			origReg.Transform(Matrix);
			reg = reg.Flatten(0.001, FlattenMode.Default);
			origReg = origReg.Flatten(0.001, FlattenMode.Default);

			return ClipperBoolean.Subtract(reg, origReg);
		}

		public override bool Regenerate(Painter painter)
		{
			if (!base.Regenerate(painter))
				return false;
			return true;
		}

		/// <summary>
		/// Draws the part once per ghost matrix and restores the painter transform to origTr at the
		/// end. mat and mac are refreshed from drw here; this is one of the two places that fill
		/// those fields for other methods.
		/// </summary>
		public override void DirectDraw(Painter painter, RegenData regdata, DirectDrawMode drawmode, Drawing drw)
		{
			Regenerate(painter);

			CamAPI.GetMatMacOrDefault(drw, out this.mat, out this.mac);

			List<Matrix2d> tr = Tools.ComputeGhostTransforms();
			Transform2 origTr = painter.Transform;
			bool ghost = false;
			// rightSL holds only the scaling of the view transform and leftSLInv its inverse; the
			// ghost matrix is placed between them so it is applied with the view's scaling taken
			// out and put back.
			Transform2 rightSL = origTr.ExtractScaling();
			Transform2 leftSLInv = rightSL.Inverse;
			foreach (Matrix2d m in tr)
			{
				// The Transform2 constructor takes the terms in the order m00, m10, m01, m11, m02,
				// m12, the same order used for the ghost matrix above; the part matrix goes first,
				// then normalTr.
				Matrix2d strippedMatrix = this.Matrix;
				Transform2 normalTr = origTr * leftSLInv * new Transform2(m.m00, m.m10, m.m01, m.m11, m.m02, m.m12) * rightSL;
				painter.Transform = new Transform2(strippedMatrix.m00,strippedMatrix.m10, strippedMatrix.m01,strippedMatrix.m11, strippedMatrix.m02,strippedMatrix.m12) * normalTr;
                this.SetDirectPainterAttribs(painter, regdata, drawmode);
				
				Part.DirectDraw(painter, regdata, drawmode, ghost, mac, mat, this.Matrix);
				// Draw all the labels
				foreach (PartLabel l in Labels)
				{
					// Labels are drawn only on the first, non-ghost pass. Their text is already in
					// drawing space because GetLabelTextEntity applies Matrix, so they are painted
					// with normalTr alone to keep the part matrix from being applied twice; the
					// painter transform is put back afterwards for the next label.
					if (!String.IsNullOrWhiteSpace(l.LabelName) && !ghost)
					{
                        // Built once and reused until Uncache clears it; the colour is set again
                        // on every draw from whether the machine has an ink jet.
                        if (l.text == null)
                        {
                            l.text = GetLabelTextEntity(l, mac, this.Matrix);
                        }
                        if (mac.HasInkJet)
                        {
                            l.text.Color = 51;
                        }
                        else
                        {
                            l.text.Color = CadColor.Magenta;
                        }
                        Transform2 tempo = painter.Transform;
                        painter.Transform = normalTr;
                        l.text.DirectDraw(painter, regdata, drawmode, CoreAPI.CurrentDrawing);
                        painter.Transform = tempo;
					}
				}
				// Every pass after the first is a ghost.
				ghost = true;
			}
			painter.Transform = origTr;			
		}

		/// <summary>
		/// Also drops cached label texts so they are rebuilt with the current matrix and machine on
		/// next use; Transform calls this before changing Matrix.
		/// </summary>
		public override void Uncache()
		{
			base.Uncache();
			
			Part.Uncache();
			foreach (PartLabel l in this.Labels)
			{
				l.text = null;
			}
		}

		
		/// <summary>
		/// Builds the PartDef's VisualBevel list once: a non-null list, even an empty one, ends the
		/// call at once. Advanced bevels go in first, then each edge of each geometry poly adds
		/// bevel lines. Tags record the kind: 0 for directional shifts, top bevels and inner
		/// advanced lines, 1 for bottom bevels, 2 for the first and last line of each advanced
		/// bevel.
		/// </summary>
		internal static void MakeSureVisualBevelExists(PartDef part, Material2 mat)
		{
			if (part.VisualBevel != null)
				return;

			part.VisualBevel = new List<Arc2d>();

			AddVisualAdvancedBevel(part, mat);						

			foreach (PartPoly ply in part.Geometry)
			{
				List<Arc2d> incTopCuts = new List<Arc2d>();
				List<Arc2d> incBotCuts = new List<Arc2d>();
				List<Arc2d> topBev = new List<Arc2d>();
				List<Arc2d> botBev = new List<Arc2d>();
				List<Arc2d> arcs = new List<Arc2d>();
				int n = ply.EdgeCount;
				for (int i = 0; i < n; i++)
				{
					PartPoint p = ply[i];
					Arc2d a = ply.Arc(i);

					arcs.Add(a);
					if (p.Chamfer.Directional)
					{
                        // A directional chamfer shows as the edge shifted by thickness ×
                        // tan(angle) along DirectionalDir; thickness 10 at 45 degrees shifts it 10
                        // units. Shifts of 0.01 or less are not drawn.
                        double y = mat.Thickness * Math.Tan(p.Chamfer.DirectionalAngle);

                        Vector2d v = new Vector2d(Math.Cos(p.Chamfer.DirectionalDir) * y, Math.Sin(p.Chamfer.DirectionalDir) * y);

                        if (v.Length > 0.01)
                        {
                            Arc2d a2 = new Arc2d(a);
                            a2.Translate(v);
                            a2.Tag = 0;
                            part.VisualBevel.Add(a2);
                        }
					}
					else
					{
						// A top bevel shows as the edge offset by -(HeightTop × tan(AngleTop));
						// height 2 at 30 degrees gives about -1.155. Both height and angle must be
						// non-zero. The offset copy also goes into incTopCuts so neighbouring
						// bevels clip against it; without a bevel the slot in topBev holds null
						// and the plain edge serves as the cut line.
						if (p.Chamfer != null && !Calc.Equals(p.Chamfer.HeightTop,0.0) && !Calc.Equals(p.Chamfer.AngleTop,0.0))
						{
                            double d = -(p.Chamfer.HeightTop * Math.Tan(p.Chamfer.AngleTop));

							Arc2d aOff = a.Offset(d);
							topBev.Add(aOff);	
							incTopCuts.Add(new Arc2d(aOff));
						}
						else
						{
							topBev.Add(null);
							incTopCuts.Add(a);
						}

						// Same for the bottom face, using HeightBottom and AngleBottom and filling
						// botBev and incBotCuts.
						if (p.Chamfer != null && !Calc.Equals(p.Chamfer.HeightBottom,0.0) && !Calc.Equals(p.Chamfer.AngleBottom, 0.0))
						{
                            double d = -(p.Chamfer.HeightBottom * Math.Tan(p.Chamfer.AngleBottom));

							Arc2d aOff = a.Offset(d);
							botBev.Add(aOff);
							incBotCuts.Add(new Arc2d(aOff));
						}
						else
						{
							botBev.Add(null);
							incBotCuts.Add(a);
						}
					}
				}

                // and lets start with the loops 

				n = topBev.Count;
				// Each bevel line is trimmed where it meets the cut lines of the next and previous
				// edges, indices wrapping around the closed loop, so neighbouring bevels end at
				// the corners between them. Lines of 0.01 or shorter after trimming are dropped.
				for (int i = 0 ; i < n; i ++)
				{
					int iPrev = Calc.Mod(i-1,n);
					int iNext = Calc.Mod(i+1,n);
					// Now we generate the upper.
					Arc2d bevArc = topBev[i];
					if (bevArc != null)
					{
						Arc2d prevArc = incTopCuts[iPrev];
						Arc2d nextArc = incTopCuts[iNext];
						bevArc = ClipArc(bevArc, nextArc, true, nextArc == arcs[iPrev]);
						bevArc = ClipArc(bevArc, prevArc, false, prevArc == arcs[iNext]);
						bevArc.Tag = 0;
						if (bevArc.Length > 0.01)
							part.VisualBevel.Add(bevArc);
					}

					bevArc = botBev[i];
					if (bevArc != null)
					{
						Arc2d prevArc = incBotCuts[iPrev];
						Arc2d nextArc = incBotCuts[iNext];
						bevArc = ClipArc(bevArc, nextArc, true, nextArc == arcs[iPrev]);
						bevArc = ClipArc(bevArc, prevArc, false, nextArc == arcs[iNext]);
						bevArc.Tag = 1;
						if (bevArc.Length > 0.01)
							part.VisualBevel.Add(bevArc);
					}
				}				
			}
		}

        /// <summary>
        /// For each advanced bevel, Calculate returns a PartPoly between a top geometry poly and a
        /// bottom poly in OtherObjects. Each node becomes a line from the node along the XY part of
        /// its tool direction, scaled so the vertical drop equals the thickness: dist = |thickness
        /// / cos(angle to Z)|. Thickness 10 at a 30 degree tilt gives dist ≈ 11.55 and a horizontal
        /// reach of about 5.77.
        /// </summary>
        private static void AddVisualAdvancedBevel(PartDef part, Material2 mat)
        {
            for (int b = 0 ; b < part.Advanced.Count; b++)
            {
                AdvancedBevel p = part.Advanced[b];

                PartPoly pply = p.Calculate(part.Geometry[p.top], part.OtherObjects[p.bot],
                    mat.Thickness, 0.1);

                for (int i = 0; i < pply.NodeCount; i ++)
                {
                    Vector3d offVec = new Vector3d(pply[i].ToolDir);
                    double angle = offVec.Angle(Vector3d.ZAxis);

                    double dist = Math.Abs(mat.Thickness / Math.Cos(angle));
                    offVec.Normalize();
                    offVec = offVec * dist;

                    Point3d s = new Point3d(pply[i].x, pply[i].y, 0);
                    Point3d e = s + offVec;

                    Arc2d subArc = new Arc2d(new Point2d(s.x, s.y), new Point2d(e.x, e.y), 0);
                    if (i == 0 || i == pply.NodeCount - 1)
                        subArc.Tag = 2;
                    else
                        subArc.Tag = 0;
                    part.VisualBevel.Add(subArc);
                }
            }
        }

        /// <summary>
        /// Trims arc at its crossing with cliparc and returns it unchanged when they do not meet.
        /// With two crossings they are ordered along arc: clipping the end keeps the piece from the
        /// start up to the later crossing, clipping the start keeps the piece after the earlier
        /// crossing.
        /// </summary>
        private static Arc2d ClipArc(Arc2d arc, Arc2d cliparc, bool clipend, bool extendwitharc) 
        {
			Point2d i1, i2, cp;
			int r = Intersect2d.ArcArc(arc, cliparc, out i1, out i2);
			if (r == 0)
				return arc;
			else if (r == 1)
				cp = i1;
			else // r == 2
			{
				if (arc.Param(i1) > arc.Param(i2))
					Calc.Swap(ref i1, ref i2);
				cp = clipend ? i2 : i1;
			}

			Arc2d res1, res2;
			arc.Split(arc.Param(cp), out res1, out res2);

			if (clipend)
				return res1;
			else
				return res2;
		}

		/// <summary>
		/// Returns null unless the name is visible with positive height. The angle comes from
		/// moving a unit line from NamePos along NameRot through Matrix, so part rotation and
		/// mirroring both turn the text. A positive NameCount is shown instead of the name.
		/// </summary>
		public EntityText GetPartText()
		{
			if (Part.Part.NameVisible && Part.Part.NameHeight > 0)
			{
				Point2d p = new Point2d(Part.Part.NamePos);
				Line2d o = new Line2d(p, p.Polar(Part.Part.NameRot, 1));
				p.Transform(Matrix);
				o.Transform(Matrix);
				double height = Part.Part.NameHeight;
				double angle = o.Angle;
				string str = Part.Part.NameCount > 0 ? Part.Part.NameCount.ToString() : Part.Part.Name;
				EntityText et = new EntityText(CoreAPI.SystemVariables.PartTextFont, str, p, angle, height);
				et.XJustify = TextJustify.Center;
				et.YJustify = TextJustify.Center;
				return et;
			}
			return null;
		}

		/// <summary>
		/// Grip IDs carry meaning that Stretch and SketchStretched decode: 0 is the part origin, 1
		/// the name position, 2 the name rotation handle, then one position grip per label from 3,
		/// then, only when LabelDirection is 2, one rotation grip per label. With two labels the
		/// position grips are 3 and 4 and the rotation grips 5 and 6. The local gripStart must
		/// equal the static one used for decoding. Reads the mac field.
		/// </summary>
		public override void GetGripPoints(List<Grip> grips)
		{
            Point2d pos = new Point2d();
            pos.Transform(Matrix);
			grips.Add(new Grip(0, pos));
			
			if (Part.Part.NameVisible)
			{
				Point2d pos2 = new Point2d(Part.Part.NamePos);
				pos2.Transform(Matrix);
				grips.Add(new LabelGrip(1, pos2));

				Point2d p = new Point2d(Part.Part.NamePos);
				Line2d o = new Line2d(p, p.Polar(Part.Part.NameRot, 1));
				p.Transform(Matrix);
				o.Transform(Matrix);
				double height = Part.Part.NameHeight;
				double angle = o.Angle;
				string str = Part.Part.NameCount > 0 ? Part.Part.NameCount.ToString() : Part.Part.Name;
				EntityText et = new EntityText(CoreAPI.SystemVariables.PartTextFont, str, p, angle, height);
				et.XJustify = TextJustify.Center;
				et.YJustify = TextJustify.Center;
				Extents2d ext = et.Extents;
				Circle2d c = new Circle2d(ext.Center, ext.Center.Distance(ext.BottomLeft));

				// The rotation handle sits along the text direction at the radius of the circle
				// from the text extents' centre to its bottom-left corner.
				Point2d p2 = pos2.Polar(angle, c.Radius);
				grips.Add(new LabelRotGrip(2, p2, angle));
			}

			int gripStart = 3;
			foreach (PartLabel l in Labels)
			{
                if (l.text == null)
                {
                    l.text = GetLabelTextEntity(l, mac, this.Matrix);
                }
                Point2d p = new Point2d(l.LabelPos);
                p.Transform(Matrix);
                grips.Add(new LabelGrip(gripStart++, p));
            }
            foreach (PartLabel l in Labels)
            {
                Point2d p1 = new Point2d(l.LabelPos);
                p1.Transform(Matrix);
                if (mac.LabelDirection == 2)
                {
                    Extents2d ext = l.text.Extents;
                    Circle2d c = new Circle2d(ext.Center, ext.Center.Distance(ext.BottomLeft));
                    double angle = l.text.Angle;
                    Point2d p2 = p1.Polar(angle, c.Radius);
                    grips.Add(new LabelRotGrip(gripStart++, p2, angle));
                }
            }
        }

		/// <summary>
		/// A mirroring matrix is not folded into Matrix. A new PartDef is made with ApplyMirrorY,
		/// each operation is copied, mirrored and re-pointed at that definition, and the new entity
		/// is placed with only the rotation and translation that the unit X vector and the origin
		/// undergo under Matrix × matrix. The result goes into addto; other matrices take the base
		/// path.
		/// </summary>
		public override void TransformConvert(Matrix2d matrix, List<Entity> addto)
		{
			if (matrix.IsMirroring())
			{
				Vector2d tv = new Vector2d(1, 0);
				Point2d tp = new Point2d(0, 0);
                tv.Transform(Matrix * matrix);
                tp.Transform(Matrix * matrix);

				Matrix2d m = Matrix2d.CreateRotation(tv.Angle) * Matrix2d.CreateTranslation(tp.x, tp.y);
                
                PartDef pdef = new PartDef(this.Part.Part);
			    pdef.ApplyMirrorY();
				PartInstance pin = new PartInstance(pdef);
				
				// Lets save a copy of the operations that are done before
				System.Collections.IEnumerable opz = Part.Operations;
                foreach(PrepBase p in opz)
				{
                    PrepBase pz = p.Copy();
                    pz.ApplyMirrorY();
                    pz.Part = pdef;
                    pz.RealizeMirror();

					pin.OperationsAdd(pz);
				}

                EntityPart ep = new EntityPart(pin, m);
				CopyBasePropertiesTo(ep);
				addto.Add(ep);
			}
			else
			{
				base.TransformConvert(matrix, addto);
			}
		}

		/// <summary>
		/// Uncache runs first so cached label texts are rebuilt with the new matrix. The incoming
		/// matrix is filtered by GetFinalTransformMatrix and applied after the current one.
		/// </summary>
		public override void Transform(Matrix2d matrix)
		{
			Uncache();
			Matrix = Matrix * this.GetFinalTransformMatrix(matrix);
		}

		/// <summary>
		/// Only matrices with perpendicular unit-length axes pass, so rotations, translations and
		/// mirrors are kept. A scale of 2 gives an X axis of length 2 and a shear gives a non-zero
		/// dot product; either is replaced by a default Matrix2d.
		/// </summary>
		public override Matrix2d GetFinalTransformMatrix(Matrix2d matrix)
		{
			Vector2d xa = matrix.XAxis;
			Vector2d ya = matrix.YAxis;
			if (!Calc.Equals(xa.DotProduct(ya), 0.0))
			{
				return new Matrix2d();
			}
			if (!Calc.Equals(xa.Length, 1.0) || !Calc.Equals(ya.Length, 1.0))
			{
				return new Matrix2d();
			}
			return matrix;
		}

		public override Entity Copy()
		{
			return new EntityPart(this);
        }

		/// <summary>
		/// Starts from the box of the placed part and grows it by that box moved by each ghost
		/// matrix after the first, the first being taken as the part's own place.
		/// </summary>
		public override Extents2d Extents
		{
			get
			{
				Geometry2d part = Part.ToRegionAll();
                part.Transform(this.Matrix);

				Extents2d oldE = part.Extents;
				Extents2d newE = new Extents2d(oldE);
				Material2 mat;
				Machine2 mac;
				CamAPI.GetMatMacOrDefault(out mat, out mac);

				List<Matrix2d> mats = Tools.ComputeGhostTransforms();
				for (int i = 1; i < mats.Count; i++)
				{
					Extents2d e = new Extents2d(oldE);
					e.Transform(mats[i]);
					newE.Append(e);
				}
				return newE;
			}
		}

		// stretching
		public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
		{
			// Draws a rubber-band preview for the selected grips using the ID scheme of
			// GetGripPoints, changing nothing; Stretch applies the drag. Name grips preview the
			// moved or rotated name text with its bounding circle, label grips do the same for
			// each label, and the whole outline is previewed only when grip 0 is chosen without
			// the name-position grip or any label grip.
			if (grips.Count < 1) return;				

			Painter p = s.GetPainter();

			bool fs = false;
			bool fl = false;
			bool fr = false;
			bool frr = false;

            Point2d korInside = null;

			foreach (Grip g in grips)
			{
				if (g.ID == 0)
				{
					fs = true;
				}
				if (g.ID == 1)
				{
					fl = true;
				}
				if (g.ID == 2)
				{
					korInside = new Point2d(g.x, g.y);
					fr = true;
				}
				if (g.ID > 2)
				{
					frr = true;
				}
			}
			if (fl)
			{				
				Point2d pos = new Point2d(Part.Part.NamePos);
				Line2d o = new Line2d(pos, pos.Polar(Part.Part.NameRot, 1));
				pos.Transform(Matrix);
				o.Transform(Matrix);
				double height = Part.Part.NameHeight;
				double angle = o.Angle;
				string str = Part.Part.NameCount > 0 ? Part.Part.NameCount.ToString() : Part.Part.Name;
				EntityText et = new EntityText(CoreAPI.SystemVariables.PartTextFont, str, pos, angle, height);
				et.XJustify = TextJustify.Center;
				et.YJustify = TextJustify.Center;
				et.Transform(Matrix2d.CreateTranslation(stretch.x, stretch.y));
				Extents2d ext = et.Extents;
				Circle2d c = new Circle2d(ext.Center, ext.Center.Distance(ext.BottomLeft));
				et.DirectDraw(p, CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
				p.DrawCircleT(c.Center.x, c.Center.y, c.Radius);

				
			}
			else if (fr)
			{
				Point2d pos = new Point2d(Part.Part.NamePos);
				Line2d o = new Line2d(pos, pos.Polar(Part.Part.NameRot, 1));
				pos.Transform(Matrix);
				o.Transform(Matrix);
				double height = Part.Part.NameHeight;
				double angle = o.Angle;
				string str = Part.Part.NameCount > 0 ? Part.Part.NameCount.ToString() : Part.Part.Name;
				EntityText et = new EntityText(CoreAPI.SystemVariables.PartTextFont, str, pos, angle, height);
				et.XJustify = TextJustify.Center;
				et.YJustify = TextJustify.Center;
				Extents2d ext = et.Extents;

                // The rotation is the angle swept around the text centre as the grip point moves
                // by stretch; a grip 10 units right of the centre dragged 10 units up turns the
                // text 45 degrees.
                double startAngle = ext.Center.Angle(new Point2d(korInside.x, korInside.y));
                double endAngle = ext.Center.Angle(new Point2d(korInside.x + stretch.x, korInside.y + stretch.y));
				et.Transform(
                    Matrix2d.CreateRotation(endAngle - startAngle, ext.Center)); 
				Circle2d c = new Circle2d(ext.Center, ext.Center.Distance(ext.BottomLeft));
				et.DirectDraw(p, CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
				p.DrawCircleT(c.Center.x, c.Center.y, c.Radius);
			}

			if (frr)
			{
				foreach(Grip g in grips)
				{
					// Label position grips are IDs gripStart to gripStart + Labels.Count - 1;
					// later IDs are rotation grips and map to label ID - gripStart - Labels.Count.
					if (g.ID>=gripStart && g.ID-gripStart < Labels.Count)
					{
						PartLabel l = Labels[g.ID-gripStart];
						EntityText et = GetLabelTextEntity(l, mac, this.Matrix);
                        et.Transform(Matrix2d.CreateTranslation(stretch.x, stretch.y));
						Extents2d ext = et.Extents;
						Circle2d c = new Circle2d(ext.Center, ext.Center.Distance(ext.BottomLeft));
						et.DirectDraw(p, CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
						p.DrawCircleT(c.Center.x, c.Center.y, c.Radius);
					}
				}
				foreach (Grip g in grips)
				{
					if (g.ID - gripStart >= Labels.Count)
					{
						PartLabel l = Labels[g.ID - gripStart - Labels.Count];
						EntityText et = GetLabelTextEntity(l, mac, this.Matrix);
						Extents2d ext = et.Extents;

						Point2d korInside2 = new Point2d(g.x, g.y);
                        double startAngle = ext.Center.Angle(new Point2d(korInside2.x, korInside2.y));
                        double endAngle = ext.Center.Angle(new Point2d(korInside2.x + stretch.x, korInside2.y + stretch.y));
                        double additionalAngle = endAngle - startAngle;

                        // The new label angle snaps to a multiple of 45 degrees when it ends
                        // within 5 degrees of one. For 42 degrees the remainder 42 is above 40, so
                        // 3 degrees are added and it lands on 45; for 47 the remainder 2 is below
                        // 5, so 2 are taken off and it also lands on 45.
                        double limit = 5;
                        double angle = et.Angle + additionalAngle;
                        angle = Calc.NormalizeAngle(angle);
                        angle %= Math.PI/4;
                        Program.MainForm.Text = (angle*180/Math.PI).ToString();
                        angle *= 180 / Math.PI;
                        if (angle < limit || angle > 45 - limit) 
                        {
                            if (angle < limit)
                            {
                                additionalAngle -= angle * Math.PI / 180;
                            }
                            else
                            {
                                additionalAngle += (45 - angle) * Math.PI / 180;
                            }
                        }
						et.Transform(Matrix2d.CreateRotation(additionalAngle, ext.Center));
						Circle2d c = new Circle2d(ext.Center, ext.Center.Distance(ext.BottomLeft));
						et.DirectDraw(p, CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
						p.DrawCircleT(c.Center.x, c.Center.y, c.Radius);
					}
				}
			}

			if (fs && !fl && !frr)
			{				
				Region2d ply = this.ToRegion();
				ply.Translate(stretch);
				foreach (Poly2d s2 in ply)
				{
					s.DrawWorldPoly(s2);
				}
			}
		}

		/// <summary>
		/// Used by SketchStretched and Stretch to decode label grip IDs; must equal the value
		/// GetGripPoints starts numbering labels from.
		/// </summary>
		static int gripStart = 3;

		/// <summary>
		/// Applies a grip drag: grip 0 alone moves the whole part, grip 1 moves the name, grip 2
		/// rotates it, and higher IDs move or rotate labels. Name and label positions are stored in
		/// part coordinates, so the drag vector is first carried through the inverse matrix; for a
		/// part turned 90 degrees counterclockwise, a drag of (10, 0) becomes (0, -10) in part
		/// space. The definition is uncached after name changes because the name belongs to it.
		/// </summary>
		public override void Stretch(List<Grip> grips, Vector2d stretch)
		{
			Material2 mat;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out mat, out mac);

			bool fs = false;
			bool fl = false;
			bool fr = false;
			bool frr = false;
			Point2d korInside = null;
			foreach (Grip g in grips)
			{
				if (g.ID == 0)
				{
					fs = true;
				}
				if (g.ID == 1)
				{
					fl = true;
				}
				if (g.ID == 2)
				{
					fr = true;
					korInside = new Point2d(g.x, g.y);
				}
				if (g.ID > 2)
				{
					frr = true;
				}
			}			
            
			// Move it
			if (fs && !fl && !frr && !fr)
			{
				Transform(Matrix2d.CreateTranslation(stretch.x, stretch.y));
			}

			// Move it explicitly
			if (fl)
			{
				Vector2d stretchInv = new Vector2d(stretch);				
				stretchInv.Transform(Matrix.Inverse);
				Part.Part.NamePos.Transform(Matrix2d.CreateTranslation(stretchInv.x, stretchInv.y));
				Part.Part.Uncache();
			}
			else if (fr)
			{
				Point2d point = new Point2d(Part.Part.NamePos);
				Line2d o = new Line2d(point, point.Polar(Part.Part.NameRot, 1));
				point.Transform(Matrix);
				o.Transform(Matrix);
				double height = Part.Part.NameHeight;
				double angle = o.Angle;
				string str = Part.Part.NameCount > 0 ? Part.Part.NameCount.ToString() : Part.Part.Name;
				EntityText text = new EntityText(CoreAPI.SystemVariables.PartTextFont, str, point, angle, height);
				text.XJustify = TextJustify.Center;
				text.YJustify = TextJustify.Center;
				Extents2d ext = text.Extents;

				double startAngle = ext.Center.Angle(new Point2d(korInside.x, korInside.y));
                double endAngle = ext.Center.Angle(new Point2d(korInside.x + stretch.x, korInside.y + stretch.y));
				
                // NameRot grows by the angle swept around the text centre, built the same way as
                // in the preview.
                Part.Part.NameRot += endAngle - startAngle;
                Part.Part.Uncache();
			}

			foreach (Grip g in grips)
			{
				if (g.ID >= gripStart && g.ID-gripStart < Labels.Count)
				{
					PartLabel l = Labels[g.ID-gripStart];
					Vector2d stretchInv = new Vector2d(stretch);
					stretchInv.Transform(Matrix.Inverse);

					l.LabelPos.Transform(Matrix2d.CreateTranslation(stretchInv.x, stretchInv.y));
				}
			}

			foreach (Grip g in grips)
			{
				if (g.ID - gripStart >= Labels.Count)
				{
					PartLabel l = Labels[g.ID - gripStart - Labels.Count];
					EntityText text = GetLabelTextEntity(l, mac, this.Matrix);
					Extents2d ext = text.Extents;

					korInside = new Point2d(g.x, g.y);
                    double startAngle = ext.Center.Angle(new Point2d(korInside.x, korInside.y));
                    double endAngle = ext.Center.Angle(new Point2d(korInside.x + stretch.x, korInside.y + stretch.y));
                    double additionalAngle = endAngle - startAngle;

                    // Same 5 degree snap to multiples of 45 degrees as in the preview; only the
                    // resulting change is added to Angle.
                    double limit = 5;
                    double angle = text.Angle + additionalAngle;
                    angle = Calc.NormalizeAngle(angle);
                    angle %= Math.PI / 4;
                    Program.MainForm.Text = (angle * 180 / Math.PI).ToString();
                    angle *= 180 / Math.PI;
                    if (angle < limit || angle > 45 - limit)
                    {
                        if (angle < limit)
                        {
                            additionalAngle -= angle * Math.PI / 180;
                        }
                        else
                        {
                            additionalAngle += (45 - angle) * Math.PI / 180;
                        }
                    }
					l.Angle += additionalAngle;					
				}
			}
		}

		/// <summary>
		/// Unlike ToRegion, takes the definition's full region rather than the instance's, and
		/// repeats it once per ghost matrix, the first included.
		/// </summary>
		public Region2d ToRegionAll(double tolerance)
		{
			Region2d res = new Region2d();
			Region2d part = Part.Part.ToRegionAll();
			part.Transform(Matrix);

			Material2 mat;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out mat, out mac);
			List<Matrix2d> mats = Tools.ComputeGhostTransforms();
			for (int i = 0; i < mats.Count; i++)
			{
				Region2d p = new Region2d(part);
				p.Transform(mats[i]);
				res.Add(p);
			}
			return res;
		}

		/// <summary>
		/// The placed instance region only, without ghost copies.
		/// </summary>
		public Region2d ToRegionNoGhosts()
		{
			Region2d reg = Part.ToRegion();
			reg.Transform(Matrix);
			return reg;
		}

		/// <summary>
		/// Every ghost matrix, the first included, adds one copy of the placed instance region, so
		/// the result covers the real part and all its ghosts.
		/// </summary>
		public override Region2d ToRegion(double tolerance)
		{
			Region2d res = new Region2d();
			Region2d part = Part.ToRegion();
			part.Transform(Matrix);
			Material2 mat;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out mat, out mac);
			List<Matrix2d> mats = Tools.ComputeGhostTransforms();
			for (int i = 0; i < mats.Count; i++)
			{
				Region2d p = new Region2d(part);
				p.Transform(mats[i]);
				res.Add(p);
			}
			return res;
		}

		/// <summary>
		/// Where the part's local X direction points after Matrix; a part rotated by 30 degrees
		/// reports that angle in radians.
		/// </summary>
		public double GrainAngle
		{
			get
			{				
				return Calc.TransformAngle(0.0,Matrix);
			}			
		}

		/// <summary>
		/// Geometry polys placed in drawing space; empty ones are skipped, so the count can be
		/// lower than the definition's.
		/// </summary>
		public List<Poly2d> GetGeometry()
		{
			List<Poly2d> plys = new List<Poly2d>();
			foreach (PartPoly p in Part.Part.Geometry)
			{
				Poly2d ply = p.ToPoly();
				ply.Transform(Matrix);
				if (ply.NodeCount > 0)
					plys.Add(ply);
			}
			return plys;
		}

        /// <summary>
        /// Groups consecutive nodes sharing one directional chamfer into runs, each closed by the
        /// end point of its last edge. The i-- backs up to the run's last node so the loop's own
        /// increment lands on the first node after it. If the first and last nodes share a bevel,
        /// the final run loses its closing point and takes the first run's nodes; with nodes 0, 1
        /// and 4 of five sharing one bevel, [0,1,end] and [4,end] become [4,0,1,end]. Every node's
        /// Chamfer must be non-null.
        /// </summary>
        static void CollectDirectionalBevels(PartPoly pply, out List<PartPoly> res)
        {
            res = new List<PartPoly>();

            for (int i = 0; i < pply.NodeCount; i++)
            {
                ChamferInfo ci = pply[i].Chamfer;
                PartPoly resPly;

                if (ci.Directional)
                {
                    resPly = new PartPoly();
                    for (; i < pply.NodeCount && IsSameDirectionalChamfer(pply[i].Chamfer, ci); i++)
                    {
                        resPly.Add(pply[i]);                        
                    }
                    i--;

                    
                    PartPoint last = new PartPoint(pply.Arc(i).End);
                    last.Chamfer = ci;
                    resPly.Add(last);

                    res.Add(resPly);
                }
            }

            // The first and last runs are one run across the start only when the first and last
            // edges carry the same bevel.
            if (res.Count >= 2 && IsSameDirectionalChamfer(pply[0].Chamfer, pply[pply.NodeCount - 1].Chamfer))
            {
                PartPoly last = res[res.Count - 1];
                last.Pop();
                last.Add(res[0]);
                res.RemoveAt(0);
            }
        }

        /// <summary>
        /// Two chamfers match only when both are directional and their tilt and direction angles
        /// are equal by Calc.Equals.
        /// </summary>
        static bool IsSameDirectionalChamfer(ChamferInfo c1, ChamferInfo c2)
        {
            if (!c1.Directional || !c2.Directional)
                return false;
            if (!Calc.Equals(c1.DirectionalAngle ,c2.DirectionalAngle))
                return false;
            if (!Calc.Equals(c1.DirectionalDir, c2.DirectionalDir))
                return false;
            return true;
        }

        /// <summary>
        /// Collects outlines in drawing space of everything the cutting head or bevelled material
        /// can reach: ruled and advanced bevel bands, part polys grown for bevels, swept areas of
        /// directional bevels, optionally OtherObjects, and the leads, loops and pierce circles of
        /// each cut. With holes false, counterclockwise geometry polys and cuts on open or
        /// counterclockwise paths are left out. With ghosts true the set is repeated per ghost
        /// matrix. Refreshes the mat and mac fields first.
        /// </summary>
        public List<Poly2d> CollisionGeometry(bool ghosts, bool loops = true, bool holes = true, bool otherobjects = false)
		{
			CamAPI.GetMatMacOrDefault(out mat, out mac);

			List<Poly2d> plys = new List<Poly2d>();
            // A ruled bevel becomes a band: the top poly followed by the reversed bottom poly,
            // closed. It is flattened at 0.1 and unioned once in each winding, and the results of
            // both are added.
            foreach (var p in Part.Part.RuledBevels)
            {
                Poly2d t = new Poly2d(p.p1);
                Poly2d b = new Poly2d(p.p2);

                t.Transform(Matrix);
                b.Transform(Matrix);

                b.Reverse();

                Poly2d comb = new Poly2d();
                comb.Add(t, false);
                comb.Add(b, false);
                comb.Closed = true;

                var r1 = new Region2d(comb).Flatten(0.1);
                foreach (var res in ClipperBoolean.Union(r1))
                {
                    plys.Add(res);
                }

                comb.Reverse();
                var r2 = new Region2d(comb).Flatten(0.1);
                foreach (var res in ClipperBoolean.Union(r2))
                {
                    plys.Add(res);
                }
            }
            foreach (AdvancedBevel ab in Part.Part.Advanced)
            {
                PartPoly top = Part.Part.Geometry[ab.top];
                PartPoly bot = Part.Part.OtherObjects[ab.bot];

                PartPoly tps = top.SubPoly(ab.tp, ab.tl);
                PartPoly bps = bot.SubPoly(ab.bp, ab.bl);                

                Poly2d px = bps.ToPoly();
                px.Transform(Matrix);

                // A closed bottom sub-poly is itself the outline, forced clockwise; an open one is
                // joined to the top sub-poly as a band like the ruled bevels above.
                if (px.Closed)
                {
                    px.Direction = Direction.Clockwise;
                    plys.Add(px);
                }
                else
                {
                    Poly2d t = tps.ToPoly();
                    Poly2d b = bps.ToPoly();

                    t.Transform(Matrix);
                    b.Transform(Matrix);

                    b.Reverse();

                    Poly2d comb = new Poly2d();
                    comb.Add(t, false);
                    comb.Add(b, false);
                    comb.Closed = true;

                    var r1 = new Region2d(comb).Flatten(0.1);
                    foreach (var res in ClipperBoolean.Union(r1))
                    {
                        plys.Add(res);
                    }

                    comb.Reverse();
                    var r2 = new Region2d(comb).Flatten(0.1);
                    foreach (var res in ClipperBoolean.Union(r2))
                    {
                        plys.Add(res);
                    }
                }
            }

            

			foreach (PartPoly pply1 in Part.Part.Geometry)
			{
                if (!holes && pply1.Direction == Direction.CounterClockwise)
                    continue;

				Poly2d ply = pply1.ToPoly();
				ply.Transform(Matrix);

                                
                // A bevelled poly is replaced by its ConfigSpace, grown per edge for tool and
                // bevel, built in part space and then placed.
                if (pply1.HasBevel)
                {
                    Region2d cs = ConfigSpace(pply1, mat.Thickness, mac.MaxToolDiameter);
                    cs.Transform(Matrix);
                    plys.AddRange(cs.Polys);
                }
                else
                {
				    plys.Add(ply);
                }

                List<PartPoly> dirBevels;
                CollectDirectionalBevels(pply1, out dirBevels);

                foreach (PartPoly directionalBevel in dirBevels)
                {
                    // The sweep reaches as far as the bevel leans over the thickness plus the tool
                    // diameter measured across the tilt: tan(tilt) × thickness + diameter /
                    // cos(tilt). Tilt 45 degrees, thickness 10 and diameter 2 give 10 + 2.83 ≈
                    // 12.83 along DirectionalDir.
                    double tiltAngleRad = directionalBevel[0].Chamfer.DirectionalAngle;
                    double dirAngleRad = directionalBevel[0].Chamfer.DirectionalDir;
                    double thi = mat.Thickness;

                    double actualTiltAngle = tiltAngleRad;
                    double inCorrectionForTilt = Math.Tan(actualTiltAngle) * thi;
                    double toolradComponent = (mac.ToolDiameter / Math.Cos(actualTiltAngle));
                    
                    double sweepAmount = inCorrectionForTilt + toolradComponent;

                    Vector2d sweepVec = Vector2d.CreateFromAngleAndLength(dirAngleRad, sweepAmount);

                    // The run's outline is swept along sweepVec in part space, then placed by
                    // Matrix.
                    Region2d sweepArea = SweepArea2d.Compute(new Region2d(directionalBevel.ToPoly()), sweepVec, true);
                    sweepArea.Transform(Matrix);
                    plys.AddRange(sweepArea.Polys);
                }
			}

            if (otherobjects)
            {
                foreach (PartPoly ply in Part.Part.OtherObjects)
                {
                    Poly2d poly = ply.ToPoly();
                    poly.Transform(Matrix);
                    plys.Add(poly);
                }
            }

			foreach (PrepBase p in Part.Operations)
			{
				if (p is PrepCut)
				{
					PrepCut pce = (PrepCut)(p);
                    PartPoly verify = pce.GetPoly();
                    // With holes false, cuts on open or counterclockwise paths are skipped
                    // together with their leads, loops and pierce circle.
                    if (!holes && (!verify.Closed || verify.Direction == Direction.CounterClockwise))
                    {
                        continue;
                    }
                    else
                    {
                        Poly2d lp = new Poly2d(pce.LeadinPoly);
                        Poly2d lo = new Poly2d(pce.LeadoutPoly);
                        // lp and lo are set by Cutting's out parameters; half the tool diameter is
                        // passed for both lead values.
                        PartPoly comb = pce.Cutting(out lp, out lo, mac.ToolDiameter * 0.5, mac.ToolDiameter * 0.5, false);

                        if (loops && pce.HasLoops)
                        {
                            foreach (Poly2d loop in pce.GetLoops())
                            {
                                loop.Transform(Matrix);
                                plys.Add(loop);
                            }
                        }

                        // For normal bevels each node carrying a loopPoly adds the convex hull of
                        // that loop and its tool-direction projections.
                        if (loops && pce.bevel == BevelMode.NormalBevel)
                        {
                            for (int i = 0; i < comb.NodeCount; i ++)
                            {
                                if (comb[i].loopPoly != null)
                                {
                                    Poly2d loop = CalcLoopCollision(comb[i].loopPoly);
                                    loop.Closed = true;
                                    loop.Transform(Matrix);
                                    plys.Add(loop);                                    
                                }
                            }                            
                        }

                        lp.Transform(Matrix);
                        lo.Transform(Matrix);

                        // A bevelled lead becomes a band: the lead plus a reversed copy moved
                        // along the tool direction far enough to drop one thickness, e.g. about
                        // 11.55 for thickness 10 at a 30 degree tilt. Directional bevels take that
                        // direction from CalcDirectionalToolDir. The offset is turned by Matrix
                        // because the lead is already in drawing space, and the closed band is
                        // grown by the largest tool diameter with square corners. Unbevelled leads
                        // are only swelled by 0.1; leads of geometric tolerance length or less add
                        // nothing.
                        if (lp.Length > Calc.GEOMETRIC_TOLERANCE)
                        {
                            if (pce.bevel != BevelMode.None)
                            {
                                Vector3d toolOffset = new Vector3d(comb[0].ToolDir);

                                if (pce.bevel == BevelMode.Directional)
                                {
                                    toolOffset = CalcDirectionalToolDir(
                                        comb[0].Chamfer.DirectionalAngle, comb[0].Chamfer.DirectionalDir);
                                }

                                double angle = toolOffset.Angle(Vector3d.ZAxis);
                                double dist = Math.Abs(-mat.Thickness / Math.Cos(angle));
                                toolOffset.Normalize();
                                toolOffset = toolOffset * dist;
                                Vector2d toAdd = new Vector2d(toolOffset.x, toolOffset.y);
                                toAdd.Transform(Matrix);
                                Poly2d back = new Poly2d(lp);
                                back.Translate(toAdd);
                                back.Reverse();
                                lp.Add(back, false);
                                lp.Closed = true;
                                lp.Direction = Direction.Clockwise;
                                lp = lp.Offset(mac.MaxToolDiameter, OffsetGapType.Square, mac.MaxToolDiameter * 5);
                            }
                            else
                            {
                                lp = lp.Swell(0.1);
                            }     
                            plys.Add(lp);
                        }

                        // The lead-out follows the same steps as the lead-in, taking its tool
                        // direction from the last node of the cut path.
                        if (lo.Length > Calc.GEOMETRIC_TOLERANCE)
                        {
                            if (pce.bevel != BevelMode.None)
                            {
                                Vector3d toolOffset = new Vector3d(comb[comb.NodeCount - 1].ToolDir);
                                if (pce.bevel == BevelMode.Directional)
                                {
                                    toolOffset = CalcDirectionalToolDir(
                                        comb[comb.NodeCount - 1].Chamfer.DirectionalAngle, comb[comb.NodeCount - 1].Chamfer.DirectionalDir);
                                }
                                double angle = toolOffset.Angle(Vector3d.ZAxis);
                                double dist = Math.Abs(-mat.Thickness / Math.Cos(angle));
                                toolOffset.Normalize();
                                toolOffset = toolOffset * dist;
                                Vector2d toAdd = new Vector2d(toolOffset.x, toolOffset.y);
                                toAdd.Transform(Matrix);
                                Poly2d back = new Poly2d(lo);
                                back.Translate(toAdd);
                                back.Reverse();
                                lo.Add(back, false);
                                lo.Closed = true;
                                lo.Direction = Direction.Clockwise;
                                lo = lo.Offset(mac.MaxToolDiameter, OffsetGapType.Square, mac.MaxToolDiameter * 5);
                            }
                            else
                            {
                                lo = lo.Swell(0.1);
                            }
                            plys.Add(lo);
                        }

                        // The pierce circle is sized by DeterminePierceDiameter from the cut's
                        // piercing setting, centred on the start of lp, and added only when the
                        // diameter is positive.
                        double pierceDia = CamAPI.DeterminePierceDiameter(mac, mat, pce.Lead.Piercing);
                        if (pierceDia > 0)
                        {
                            // just to make sure.
                            Poly2d pierce = (new Circle2d(lp.Start, pierceDia * 0.5)).ToPoly();
                            plys.Add(pierce);
                        }
                    }
				}
                else if (p is PrepCut3d)
                {               
                    // 3D and 4-axis operations supply their own collision outlines in part space;
                    // a slave uses its master's outlines under the slave's matrix.
                    foreach (Poly2d comb in ((PrepCut3d)p).GetCollision())
                    {
                        comb.Transform(Matrix);
                        plys.Add(comb);
                    }
                }
				else if (p is PrepCut4)
				{
                    foreach (Poly2d comb in ((PrepCut4)p).GetCollision(new Matrix3d()))
					{
						comb.Transform(Matrix);
						plys.Add(comb);
					}
                }
                else if (p is PrepCut4Slave)
                {
                    PrepCut4Slave pcs = (PrepCut4Slave)p;
                    foreach (Poly2d comb in pcs.Master.GetCollision(pcs.Matrix))
                    {
                        comb.Transform(Matrix);
                        plys.Add(comb);
                    }
                }
			}

			// The collected set is replaced by one copy per ghost matrix, the first included.
			if (ghosts)
			{
				// ghosts.
				Region2d total = new Region2d(plys);
				plys.Clear();

				List<Matrix2d> mats = Tools.ComputeGhostTransforms();
				
				for (int i = 0; i < mats.Count; i++)
				{
					Region2d p = new Region2d(total);
                                        
                    p.Transform(mats[i]);
					foreach (Poly2d p2 in p)
					{
						plys.Add(p2);
					}
				}
			}

            // Every outline is cleaned in place before returning.
            foreach (Poly2d ply in plys)
            {
                ply.Clean();
            }

			return plys;
		}

        /// <summary>
        /// Starts straight down, tilts about Y by -tiltang, then turns about Z by dirang; a tilt of
        /// 0 leaves (0, 0, -1) whatever the direction.
        /// </summary>
        Vector3d CalcDirectionalToolDir(double tiltang, double dirang)
        {
            Vector3d v = new Vector3d(0, 0, -1);
            v.Transform(Matrix3d.Rotate(Point3d.Origo, Vector3d.YAxis, -tiltang));
            v.Transform(Matrix3d.Rotate(Point3d.Origo, Vector3d.ZAxis, dirang));

            return v;
        }

        /// <summary>
        /// Each node adds itself and, when its Tag holds a Vector3d tool direction, the node moved
        /// by that vector in XY; a null Tag adds only the node. The convex hull of all these points
        /// is returned.
        /// </summary>
        internal static Poly2d CalcLoopCollision(Poly2d pl)
        {
            List<Point2d> points = new List<Point2d>();
            for (int i = 0; i < pl.NodeCount; i ++)
            {
                points.Add(pl[i]);
                Vector3d toolDir = (Vector3d)pl[i].Tag;

                if (toolDir != null)
                {
                    Point3d np = new Point3d(pl[i].x, pl[i].y, 0);
                    np = np + toolDir;
                    points.Add(new Point2d(np.x, np.y));
                }
            }
            return new Poly2d(ConvexHull2d.GrahamScan(points));
        }

        /// <summary>
        /// Offsets the bevelled poly per edge by the tool radius plus (thickness - chamfer height)
        /// × tan(angle), taking the larger of the top and bottom values; heights of 1e-9 or less
        /// count as no bevel. Thickness 10, tool 2, bottom bevel height 4 at 30 degrees: 1 + 6 ×
        /// 0.577 ≈ 4.46 against 1 for a plain top, so that edge moves 4.46.
        /// </summary>
        private Region2d ConfigSpace(PartPoly pp, double thick, double tooldiam)
        {
            // This will only be done for a closed polygon with beveled ops.
            Region2d reg = new Region2d();

            double rad = tooldiam * 0.5;

            Poly2d planarShape = pp.ToPoly();
            List<double> offsets = new List<double>();
            for (int i = 0; i < pp.EdgeCount; i++)
            {
                Arc2d edge = pp.Arc(i);

                double angBot = pp[i].Chamfer.AngleBottom;

                if (pp[i].Chamfer.HeightBottom <= 1e-9) angBot = 0.0;

                double offBot = (thick - pp[i].Chamfer.HeightBottom) * Math.Tan(angBot);

                double allOffBot = rad + offBot;

                double angTop = pp[i].Chamfer.AngleTop;

                if (pp[i].Chamfer.HeightTop <= 1e-9) angTop = 0.0;

                double offTop = (thick - pp[i].Chamfer.HeightTop) * Math.Tan(angTop);

                double allOffTop = rad + offTop;

                offsets.Add(Math.Max(allOffBot, allOffTop));
            }

            reg.Add(planarShape.Offset(offsets, 0.0001, true));
            
            return reg;
        }

		/// <summary>
		/// Lead-in and lead-out paths of every PrepCut plus a pierce circle at its cut start,
		/// placed and repeated per ghost matrix. Reads the mac and mat fields, so DirectDraw or
		/// CollisionGeometry must have run.
		/// </summary>
		public Region2d GetLeads()
		{
			Region2d reg = new Region2d();
			foreach (PrepBase p in Part.Operations)
			{
				if (p is PrepCut)
				{
					PrepCut pce = (PrepCut)(p);
                    Poly2d t1, t2;
                    pce.Cutting(out t1, out t2, mac.ToolDiameter * 0.5, mac.ToolDiameter * 0.5, false);
					t1.Transform(Matrix);
					t2.Transform(Matrix);
					reg.Add(t1);
					reg.Add(t2);

					double pierceDia = CamAPI.DeterminePierceDiameter(mac, mat, pce.Lead.Piercing);
					if (pierceDia > 0)
					{
						// just to make sure.
						Poly2d pierce = (new Circle2d(pce.CutStart, pierceDia * 0.5)).ToPoly();
						pierce.Transform(Matrix);
						reg.Add(pierce);
					}
				}
            }
            Region2d res = new Region2d();
            List<Matrix2d> mats = Tools.ComputeGhostTransforms();
            for (int i = 0; i < mats.Count; i++)
            {
                Region2d p = new Region2d(reg);
                p.Transform(mats[i]);
                res.Add(p);
            }
			return res;
		}

		/// <summary>
		/// The combined cut path of every PrepCut, placed and repeated per ghost matrix; the tool
		/// radius comes from the mac field.
		/// </summary>
		public Region2d GetCutting()
		{
			Region2d reg = new Region2d();
			foreach (PrepBase p in Part.Operations)
			{
				if (p is PrepCut)
				{
					PrepCut pce = (PrepCut)(p);
                    PartPoly comb = pce.Cutting(out var lp, out var lo, mac.ToolDiameter * 0.5, mac.ToolDiameter * 0.5, false);
					comb.Transform(Matrix);
					reg.Add(comb.ToPoly());
				}
			}
			Region2d res = new Region2d();
			List<Matrix2d> mats = Tools.ComputeGhostTransforms();
			for (int i = 0; i < mats.Count; i++)
			{
				Region2d p = new Region2d(reg);
				p.Transform(mats[i]);
				res.Add(p);
			}
			return res;
		}

		/// <summary>
		/// The instance's cut start moved into drawing space; CutEnd below does the same for the
		/// end.
		/// </summary>
		public Point2d CutStart
		{
			get
			{
				Point2d ret = Part.CutStart;
				ret.Transform(Matrix);
				return ret;
			}
		}

		public Point2d CutEnd
		{
			get
			{
				Point2d ret = Part.CutEnd;
				ret.Transform(Matrix);
				return ret;
			}
		}

		/// <summary>
		/// Snaps against the part outline plus OtherObjects by wrapping them in a temporary solid
		/// hatch anchored at grip 0, the part origin, and letting the hatch resolve the snap.
		/// </summary>
		public override bool ResolveSnap(ObjectSnapType type, Point2d pickpoint, Point2d lastpoint, ref Point2d result)
		{
			Region2d r = this.ToRegion();

			foreach (PartPoly pply in this.Part.Part.OtherObjects)
			{
				Poly2d pl = pply.ToPoly();				
				pl.Transform(Matrix);
				r.AddRaw(pl);
			}			
			List<Grip> grips = new List<Grip>();
			this.GetGripPoints(grips);
			return new EntityHatch(r, HatchStyle.Solid, 0, 0, grips[0]).ResolveSnap(type, pickpoint, lastpoint, ref result);
		}

		/// <summary>
		/// Returns the segment whose ClosestSegment out value is smallest across all polys, or null
		/// when the region has no polys.
		/// </summary>
		private Arc2d ClosestArcInRegion(Point2d frompt, Region2d reg)
		{
			double dist = Double.MaxValue;
			int closestSegm =-1;
			Poly2d where = null;
			foreach (Poly2d p in reg.Polys)
			{
				double param;
				int segm = p.ClosestSegment(frompt, out param);
				// The segment picked is the nearest of all the polys' nearest ones.
				if (param < dist)
				{
					dist = param;
					closestSegm = segm;
					where = p;
				}
			}
			if (closestSegm < 0)
				return null;

			return where.Arc(closestSegm);
		}
		
		/// <summary>
		/// Between two parts, the edges nearest each pick point are intersected as infinite curves,
		/// so a corner is found even when the edges stop short of each other. If either part yields
		/// no edge, the base handling is used.
		/// </summary>
		public override bool ResolveIntersectionSnap(Entity otherent, Point2d pickpos, Point2d otherpickpos, List<Point2d> intpts)
		{
			if (otherent is EntityPart)
			{
				// First, find the segment which is closest to the pickpoint.
				Region2d r1 = (otherent as EntityPart).ToRegion();
				Region2d r2 = this.ToRegion();

				Arc2d par1 = this.ClosestArcInRegion(pickpos, r2);
				Arc2d par2 = this.ClosestArcInRegion(otherpickpos, r1);

				if (par2 == null || par1 == null)
					return base.ResolveIntersectionSnap(otherent, pickpos, otherpickpos, intpts);

				List<Point2d> points = Intersect2d.ArcArcInfiniteInfinite(par1, par2);
				intpts.AddRange(points);
				return points.Count != 0;
			}
			return base.ResolveIntersectionSnap(otherent, pickpos, otherpickpos, intpts);
		}

		/// <summary>
		/// The PartInstance is written once and referenced by the offset FindObjectOrCreateIt
		/// returns, so entities sharing one instance can share it again after reading. Label keys
		/// get the label index appended; height is written only when set.
		/// </summary>
		public override void WriteToXml(DIGWriterData wd, ref System.Xml.XmlNode where)
		{
			base.WriteToXml(wd, ref where);
            wd.WriteMatrix(where, ad.ajm.yni(), Matrix);
			wd.WriteString(where, ad.ajm.ywt(), StoneGUID.ToString());
			int cOff;
			wd.FindObjectOrCreateIt(this.Part, out cOff);
			wd.WriteInteger(where, ad.ajm.ywu(), cOff);
			
			wd.WriteInteger(where, ad.ajm.ywv(), Tools.Mask);
			wd.WriteReal(where, ad.ajm.yww(), Tools.Distance);
			wd.WriteInteger(where, ad.ajm.ywx(), (int) Tools.Dir);

			wd.WriteInteger(where, ad.ajm.ytc(), Labels.Count);

			for (int i = 0; i < Labels.Count; i++)
			{
				PartLabel l = Labels[i];
				string ind = i.ToString();
				wd.WriteString(where, ad.ajm.ywy() + ind, l.LabelString);
				wd.WriteString(where, ad.ajm.ywz() + ind, l.LabelName);
				wd.WriteReal(where, ad.ajm.yxa() + ind, l.LabelPos.X);
				wd.WriteReal(where, ad.ajm.yxb() + ind, l.LabelPos.Y);
				wd.WriteReal(where, ad.ajm.yxc() + ind, l.Angle);
				if (l.Height.HasValue)
					wd.WriteReal(where, ad.ajm.yxd() + ind, l.Height.Value);
			}
		}

		/// <summary>
		/// Registers itself in ObjectCache under its entity id first, then takes its PartInstance
		/// from the cache by the stored number; if that entry is not a PartInstance, Part becomes
		/// null. A missing label height reads as -1 and becomes null. Labels with a blank name are
		/// dropped, and the rest are appended to the existing list.
		/// </summary>
		public override void ReadFromXml(DIGReaderData rd, System.Xml.XmlNode where)
		{
			base.ReadFromXml(rd, where);			

			int entityId = int.Parse(where.Attributes[ad.ajm.irm()].InnerText);
			rd.ObjectCache[entityId] = this;

			this.Matrix = rd.ReadMatrix(where, ad.ajm.yni(), null);
			this.StoneGUID = new Guid(rd.ReadString(where, ad.ajm.ywt(), this.StoneGUID.ToString()));
			int cachePart = rd.ReadInteger(where, ad.ajm.ywu());
			this.Part = rd.ObjectCache[cachePart] as PartInstance;

			int mask = rd.ReadInteger(where, ad.ajm.ywv());
			double dist = rd.ReadReal(where, ad.ajm.yww());
			ToolDirection dir = (ToolDirection) rd.ReadInteger(where, ad.ajm.ywx(), 0);
			this.Tools = new ToolConfig(mask,dist,dir);

			int labs = rd.ReadInteger(where, ad.ajm.ytc(), 0);
			for (int i = 0; i < labs; i++)
			{
				string ind = i.ToString();
				PartLabel l = new PartLabel();
				l.LabelString = rd.ReadString(where, ad.ajm.ywy() + ind, ad.ajm.dkb());
				l.LabelName = rd.ReadString(where, ad.ajm.ywz() + ind, ad.ajm.dkb());
				l.LabelPos.x = rd.ReadReal(where, ad.ajm.yxa() + ind, 0);
				l.LabelPos.y = rd.ReadReal(where,  ad.ajm.yxb() + ind, 0);
				l.Angle = rd.ReadReal(where, ad.ajm.yxc() + ind, 0);
				l.Height = rd.ReadReal(where, ad.ajm.yxd() + ind, -1);

				if (l.Height < 0)
					l.Height = null;

				if (!String.IsNullOrWhiteSpace(l.LabelName))
				{
					this.Labels.Add(l);
				}
			}
		}

        /// <summary>
        /// The definition's zero point placed in drawing space; GetAttribute returns this for its
        /// zero point key.
        /// </summary>
        public Point2d ZeroPoint
        {
            get
            {
                Point2d p = new Point2d(Part.Part.ZeroPoint);
                p.Transform(Matrix);
                return p;
            }
        }

        /// <summary>
        /// Deselects the part, then picks the action from the double-click system variables for the
        /// Ctrl and Shift state and whether the definition has Bev5XData. Void parts always take
        /// the properties path, which calls the bevel command with its sixth argument false for
        /// definitions with Bev5XData and true otherwise.
        /// </summary>
        public override void OnDoubleClick(LinkListNode<Entity> self)
        {
            self.Data.Selected = false;

            List<EntityPart> make = new List<EntityPart>();
            if (!(self.Data as EntityPart).Part.Part.VoidPart)
                make.Add(self.Data as EntityPart);

            PartDef pd = (self.Data as EntityPart).Part.Part;

            bool is3D5X = pd.Bev5XData != null;
            bool voidpart = pd.VoidPart;

            bool ctrl = CoreAPI.IsControlDown();
            bool shft = CoreAPI.IsShiftDown();

            PartDoubleClick doubleClick = GetMode(is3D5X, ctrl, shft);

            if (voidpart)
            {
                doubleClick = PartDoubleClick.PartProperties;
            }

            if (doubleClick == PartDoubleClick.PartProperties)
            {
                if (pd.Bev5XData != null)
                    Bev5xV2.Command3D5XV2.Apply(pd, Bev5xV2.BevAPI.Matrix2dToTransform(this.Matrix), null, null, null, false, null, false, false, null);
                else
                    Bev5xV2.Command3D5XV2.Apply(pd, Bev5xV2.BevAPI.Matrix2dToTransform(this.Matrix), null, null, null, true, null, false, false, null);
            }
            else if (doubleClick == PartDoubleClick.EditPart)
            {
                Material2 mat;
                Machine2 mac;
                CamAPI.GetMatMacOrDefault(out mat, out mac);
                CommandEditPart e = new CommandEditPart();
                Point2d wPos = new Point2d(CoreAPI.CursorWorldPosition);

                InputEditPart input = new InputEditPart(mac, wPos);

                input.SelectedEntity = self;
                e.Apply(self, input);
            }
            else if (doubleClick == PartDoubleClick.DefineBevel)
            {
                Bev5xV2.Command3D5XV2.Apply(pd, Bev5xV2.BevAPI.Matrix2dToTransform(this.Matrix), null, null, null, true, null, true, false, this);
            }
            else
            {
                CommandPartProperties.Apply(make, new PartDef[] { (self.Data as EntityPart).Part.Part });
            }
        }

        /// <summary>
        /// Ctrl wins over Shift when both are held; with neither, the plain setting applies. Each
        /// case has one setting for definitions with Bev5XData and one for the others.
        /// </summary>
        private static PartDoubleClick GetMode(bool is3d5x, bool ctrl, bool shift)
        {
            PartDoubleClick doubleClick = PartDoubleClick.PartProperties;
            if (!ctrl && !shift)
            {
                if (is3d5x)
                {
                    doubleClick = CoreAPI.SystemVariables.DoubleClick3D5X;
                }
                else
                {
                    doubleClick = CoreAPI.SystemVariables.DoubleClick2D;
                }
            }
            else if (ctrl)
            {
                if (is3d5x)
                {
                    doubleClick = CoreAPI.SystemVariables.ControlDoubleClick3D5X;
                }
                else
                {
                    doubleClick = CoreAPI.SystemVariables.ControlDoubleClick2D;
                }
            }
            else if (shift)
            {
                if (is3d5x)
                {
                    doubleClick = CoreAPI.SystemVariables.ShiftDoubleClick3D5X;
                }
                else
                {
                    doubleClick = CoreAPI.SystemVariables.ShiftDoubleClick2D;
                }
            }
            return doubleClick;
        }

        /// <summary>
        /// A poly counts as a circle only if IsCircular accepts it at 0.999 and its extents match
        /// the circle's in width and height within 0.01.
        /// </summary>
        private bool CheckCircle(out Circle2d c, Poly2d ply)
        {
            if (ply.IsCircular(out c, 0.999))
            {
                Extents2d ext = ply.Extents;
                Extents2d ext2 = c.Extents;
                if (Calc.Equals(ext.Width, ext2.Width, 0.01) && Calc.Equals(ext.Height, ext2.Height, 0.01))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Produces loose entities placed by this.Matrix followed by matrix: Original outlines in
        /// the foreground colour, OtherObjects in magenta, circular ones as EntityCircle, and
        /// copies of attached objects. Only when all that yields nothing is the working Geometry
        /// used, and with no geometry either the part cannot be exploded. The fallback test counts
        /// result, so it only works when result comes in empty.
        /// </summary>
        public ActionBehaviour Explode(List<Entity> result, Matrix2d matrix, bool recursive)
        {
            PartDef pd = this.Part.Part;
            Matrix2d m = this.Matrix * matrix;

            foreach (Poly2d ply in pd.Original.Polys)
            {
                Poly2d po = new Poly2d(ply);
                po.Transform(m);
                Circle2d c;
                if (CheckCircle(out c, po))
                {
                    EntityCircle ec = new EntityCircle(c);
                    ec.Color = CadColor.Foreground;
                    result.Add(ec);
                }
                else
                {
                    EntityPoly ep = new EntityPoly(po);
                    ep.Color = CadColor.Foreground;
                    result.Add(ep);
                }
            }
            foreach (PartPoly ply in pd.OtherObjects)
            {
                Poly2d po = ply.ToPoly();
                po.Transform(m);
                Circle2d c;
                if (po.IsCircular(out c, 0.999))
                {
                    EntityCircle ec = new EntityCircle(c);
                    ec.Color = CadColor.Magenta;
                    result.Add(ec);
                }
                else
                {
                    EntityPoly ep = new EntityPoly(po);
                    ep.Color = CadColor.Magenta;
                    result.Add(ep);
                }
            }
            foreach (Entity ent in pd.AttachedObjects)
            {
                Entity e = ent.Copy();
                e.Transform(m);
                result.Add(e);
            }

            if (result.Count == 0)
            {
                if (this.Part.Part.Geometry.Count == 0)
                {
                    return ActionBehaviour.NotPossible;
                }
                foreach (PartPoly ply in Part.Part.Geometry)
                {
                    Entity e = new EntityPoly(ply.ToPoly());
                    e.Transform(m);
                    e.Color = CadColor.Foreground;
                    result.Add(e);
                }
            }

            return ActionBehaviour.Done;
        }

		/// <summary>
		/// When a part is replaced by a part, the browser is told; a cut order holding the old part
		/// is uncached, otherwise the old part's Guid is dropped from any order that only
		/// associates it.
		/// </summary>
		static void OnReplaceEnt(object sender, ReplaceEntityEventArgs e)
		{
			if (e.OldEntity.Data is EntityPart && e.NewEntity is EntityPart)
			{
				DockedBrowser.TriggerOnPartReplace(e.OldEntity.Data as EntityPart, e.NewEntity as EntityPart);

				LinkListNode<Entity> ord = CamAPI.CutOrderOfPart(e.OldEntity);                
				if (ord != null)
				{
					ord.Data.Uncache();
				}
                else
                {
                    ord = CamAPI.CutOrderOfAssocPart(e.OldEntity);
                    if (ord != null)
                    {
                        (ord.Data as EntityCutOrder).AssociatedParts.Remove((e.OldEntity.Data as EntityPart).Guid);
                    }
                }

				CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
			}
		}

		static void OnAddEnt(object sender, AddEntityEventArgs e)
		{
			if (e.Added.Data is EntityPart)
			{
				DockedBrowser.TriggerOnPartAdd(e.Added.Data as EntityPart);
			}
		}

        /// <summary>
        /// An erased part leaves its cut order through a copy: nodes pointing at the erased node
        /// and its Guid are taken out, and the copy replaces the order, or the order is erased when
        /// no nodes remain. For an order that only associates the part, just the Guid is removed
        /// before the same choice.
        /// </summary>
        static void OnEraseEnt(object sender, EraseEntityEventArgs e)
        {
            if (e.Deleted.Data is EntityPart)
            {
                DockedBrowser.TriggerOnPartDel(e.Deleted.Data as EntityPart);

                LinkListNode<Entity> ord = CamAPI.CutOrderOfPart(e.Deleted);
                if (ord != null)
                {
                    EntityCutOrder orderCopy = ord.Data.Copy() as EntityCutOrder;
                    orderCopy.Nodes.RemoveAll(cn =>
                    {
                        return cn.PartNode == e.Deleted;
                    });
                    orderCopy.AssociatedParts.Remove((e.Deleted.Data as EntityPart).Guid);
                    if (orderCopy.Nodes.Count == 0)
                    {
                        CoreAPI.CurrentDrawing.EraseEntity(ord);
                    }
                    else
                    {
                        CoreAPI.ReplaceEntity(e.Drawing, ord, orderCopy);
                    }
                    CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                }
                else
                {
                    ord = CamAPI.CutOrderOfAssocPart(e.Deleted);
                    if (ord != null)
                    {
                        EntityCutOrder orderCopy = ord.Data.Copy() as EntityCutOrder;
                        orderCopy.AssociatedParts.Remove((e.Deleted.Data as EntityPart).Guid);
                        if (orderCopy.Nodes.Count == 0)
                        {
                            CoreAPI.CurrentDrawing.EraseEntity(ord);
                        }
                        else
                        {
                            CoreAPI.ReplaceEntity(e.Drawing, ord, orderCopy);
                        }
                        CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                    }                    
                }
            }
        }

        /// <summary>
        /// The rotation shown is the angle of the local X axis after Matrix; area, length and sizes
        /// come from the definition's region in part coordinates.
        /// </summary>
        public override void WriteInfo()
        {
            CoreAPI.WriteInfoLine(LTF.Part.ToUpper());

            Drawing drw = CoreAPI.CurrentDrawing;
            PartDef def = this.Part.Part;

            CoreAPI.WriteInfoLine(LTF.Name + ad.ajm.dvy() + def.Name);
            if (def.Geometry != null)
            {
                Region2d reg = def.ToRegion();
                CoreAPI.WriteInfoLine(LTF.Area + ad.ajm.dvy() + Format.AreaToString(drw, reg.Area, false, true));
                CoreAPI.WriteInfoLine(LTF.Length + ad.ajm.dvy() + Format.DistToString(drw, reg.Length, false, true));
                CoreAPI.WriteInfoLine(LTF.DX + ad.ajm.dvy() + Format.DistToString(drw, reg.Extents.Width, false, true));
                CoreAPI.WriteInfoLine(LTF.DY + ad.ajm.dvy() + Format.DistToString(drw, reg.Extents.Height, false, true));
            }

            Vector2d xaxis = new Vector2d(1, 0);
            xaxis.Transform(Matrix);
            CoreAPI.WriteInfoLine(LTF.Rotation + ad.ajm.dvy() + Format.AngleToString(drw, xaxis.Angle, false, true));
            CoreAPI.WriteInfoLine(LTF.Mirror + ad.ajm.dvy() + (def.Mirror ? LTF.Yes : LTF.No));
            CoreAPI.WriteInfoLine(ad.ajm.yxe() + def.DBID.ToString());

            CoreAPI.WriteInfoLine(LTF.Date + ad.ajm.dvy() + Format.DateToString(def.Date));
            CoreAPI.WriteInfoLine(LTF.Customer + ad.ajm.dvy() + def.Customer);
            CoreAPI.WriteInfoLine(LTF.Quantity + ad.ajm.dvy() + def.Quantity.ToString());
            CoreAPI.WriteInfoLine(ad.ajm.yxf() + this.guid.ToString());
            CoreAPI.WriteInfoLine(ad.ajm.yxg() + this.Part.guid.ToString());
            CoreAPI.WriteInfoLine(ad.ajm.yxh() + this.StoneGUID.ToString());
            CoreAPI.WriteInfoLine(ad.ajm.yxi() + this.Part.Part.guid.ToString());
            base.WriteInfo();

            if (this.Part != null && this.Part.Part != null)
            {
                this.Part.Part.WriteInfo();
            }
        }

        /// <summary>
        /// Offsets only the geometry poly nearest pickpoint, through a plain EntityPoly carrying
        /// this entity's base properties; returns false when the part has no geometry.
        /// </summary>
        public bool Offset(List<Entity> result, double dist, OffsetGapMode mode, Point2d pickpoint, Point2d sidepoint)
        {
            List<Poly2d> plys = GetGeometry();
            if (plys.Count <= 0)
                return false;
            Poly2d closest = plys[0];
            double dist2 = closest.Distance(pickpoint);

            for (int i = 1; i < plys.Count; i++)
            {
                double dist3 = plys[i].Distance(pickpoint);
                if (dist3 < dist2)
                {
                    closest = plys[i];
                    dist2 = dist3;
                }
            }

            EntityPoly ep = new EntityPoly(closest);
            CopyBasePropertiesTo(ep);
            return ep.Offset(result, dist, mode, pickpoint, sidepoint);                
        }

        internal bool Is3D5X()
        {
            return this.Part.Part.Is3D5X();
        }

        /// <summary>
        /// Returns the attribute parsed with the invariant culture when it is a string, so "12.5"
        /// gives 12.5, and the boolean false otherwise, so callers must test the type.
        /// </summary>
        internal object Is3D5XMaxZ()
        {
            object res = Part.Part.GetAttribute(ad.ajm.jnk());
            if (res is string)
                return double.Parse((string)res, CultureInfo.InvariantCulture);
            return false;
        }

        /// <summary>
        /// Renders the bare part: ghosts and operations are taken off this entity for the render
        /// and put back afterwards in their old order. The image keeps the extents' aspect ratio
        /// inside imgsize: extents 400 × 100 at size 200 give 200 × 50, while 100 × 400 first gives
        /// height 800, so height becomes 200 and width 50. Each side is at least 1.
        /// </summary>
        internal System.Drawing.Image GetImage(int imgsize, int border, System.Drawing.Color backcolor)
        {
            EntityPart ep = this;

            List<Entity> tPlain = new List<Entity>();
            ToolConfig temptc = new ToolConfig(ep.Tools);
            ep.Tools = ToolConfig.CreateFromTools(1, 0, ToolDirection.LeftToRight);
            
            List<PrepBase> prepsToRemove = new List<PrepBase>();
            foreach(var prep in ep.Part.Operations)
            {
                prepsToRemove.Add(prep);
            }
            ep.Part.OperationsClear();

            tPlain.Add(ep);
            Extents2d ext = ep.Extents;
            double ratio = ext.Width / ext.Height;
            
            int width = imgsize;
            int height = (int)(width / ratio);
            if (height > width)
            {
                height = imgsize;
                width = (int)(height * ratio);
            }
            width = Math.Max(1, width);
            height = Math.Max(1, height);

            ImageDumper2 pe = new ImageDumper2();
            
            System.Drawing.Image res = pe.CreateImage(tPlain, width, height, border, backcolor, true, true);
            ep.Tools = temptc;
            ep.Part.OperationsAddRange(prepsToRemove);

            return res;
        }

        /// <summary>
        /// Measured once and cached: the entity is drawn into an extents recorder clipped to the
        /// screen rectangle, so the box covers labels and ghosts as drawn. If nothing was recorded,
        /// or the entity has no drawing, the geometric Extents is used. The draw also refreshes the
        /// mat and mac fields.
        /// </summary>
        public override Extents2d SelectionExtents
        {
            get
            {
                if (this.cachedSelectionExtents == null)
                {
                    Drawing drw = this.Drawing;
                    if (drw != null)
                    {
                        using (PainterExtentsRecorder pr = new PainterExtentsRecorder())
                        {
                            pr.Clip = DALVEREX.DORROTRA.DirectDrawUtil.ScreenRect;

                            this.DirectDraw(pr, new RegenData(drw), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                            if (!pr.RecordedExtents.Empty)
                            {
                                this.cachedSelectionExtents = new Extents2d(pr.RecordedExtents.XMin,
                                    pr.RecordedExtents.YMin,
                                    pr.RecordedExtents.XMax,
                                    pr.RecordedExtents.YMax);
                            }
                            else
                            {
                                this.cachedSelectionExtents = this.Extents;
                            }
                        }
                    }
                    else
                    {
                        this.cachedSelectionExtents = this.Extents;
                    }
                }
                return this.cachedSelectionExtents;
            }
        }
	}
}
