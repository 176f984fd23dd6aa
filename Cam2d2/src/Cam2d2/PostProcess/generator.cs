using System;
using System.Collections.Generic;
using System.Diagnostics;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2.PostProcess {
    public class ProcDataHeader {
        public RotationAxisDirection RotationAxisDirection;

        public Point3d RotationAxisOrigin;

        public bool RotationAxisReverse;

        public string AbrasiveQuality;

        public int AbrasiveFlow = 0;

        public bool Absolute;

        public string Alloy;

        public Extents2d Box;

        public int Build;

        public bool CanDoFiveAxis;

        public bool HasRotationAxis;

        public double CircularPiercingFeed;

        public double CircularPiercingRadius;

        public double CircularPiercingTime;

        public double CircularPiercingTurns;

        public JobTypes ContainsJob;

        public int CuttingPressure = 0;

        public int CuttingAbrasiveFlow = 0;

        public double CuttingUpZ;

        public string Date;

        public string DIGFile;

        public DrillMarkType DrillByType;

        public double FeedDrilling;

        public int DrillRPM;

        public double DrillStep;

        public double DrillUpZ;

        public double FeedFixed;

        public double FeedFine;

        public int FileNumber;

        public int HighPressure;

        public int HighFlow = 0;

        public int KerfRadius;

        public KinematicDescription Kinematic;

        public bool LowAtEnd;

        public int LowPressure;

        public int LowFlow = 0;

        public string Machine;

        public MachineType MachineType;

        public int EtchingPressure = 0;

        public DrillMarkType EtchByType;

        public int EtchingFlow = 0;

        public double EtchingUpZ;

        public double MaxSlope;

        public double MaxSpeed;

        public double MaxTilt;

        public int MaxTools;

        public double FeedMedium;

        public bool Metric;

        public double MinSpeed;

        public string GCodeName;

        public bool NLines;

        public double OrificeDiameter;

        public double PartUpZ;

        public int PiercingPressure = 0;

        public DrillMarkType PierceByType;

        public int PiercingFlow = 0;

        public double PierceUpZ;

        public double StationaryPiercingTime;

        public bool PumpStartAutomatic;

        public bool PumpStopAutomatic;

        public double FeedRough;

        public double SensorDist;

        public double SensorMinLift;

        public double SensorMinDist;

        public SensorMode SensorMode;

        public double SensorSeconds;

        public double SheetSizeX;

        public double SheetSizeY;

        public double FeedEtching;

        public double FeedRapid;

        public double Standoff;

        public double MaterialThickness;

        public string Time;

        public int ToolChanges;

        public double TubeDiameter;

        public bool UsesFiveAxis;

        public bool UsesRotationAxis;

        public bool UsesDrill;

        public double FeedXFine;

        public double FeedXRough;

        public double BetweenPartUpZ;

        public ZBaseMode ZBase;

        public double ZMaxMove;

        public double ZMaxUp;

        public int ZAxisCount;

        public int ZMode;

        public double ZMoveDown;

        public double ZMoveUp;
    }

    public class ProcDataMeasure {}

    public class ProcDataArc {
        public double A;

        public double AMotor;

        public double B;

        public double BMotor;

        public bool HaveAB;

        public double C;

        public double Feed;

        public double FeedEnd;

        public SegmentFlags Flags;

        public double FeedStart;

        public double I;

        public double IAbs;

        public double IRel;

        public double J;

        public double JAbs;

        public double JRel;

        public Arc2d Arc;

        public double Slope;

        public double Z;

        public Vector3d TargetDir;

        public int ZRef;
    }

    public class ProcDataChangeBarGram {
        public int Bar;

        public int BarRelative;

        public bool Bleed;

        public bool ChangeBar;

        public bool ChangeGram;

        public bool Clean;

        public double Delay;

        public int GramsPerMinute;

        public int GramRelative;

        public bool HighPressure;

        public bool Init;

        public double PoundsPerMinute;

        public string Message;

        public int PSI;

        public ChangeBarGramReason Reason;

        public bool Reduce;

        public bool Variable;
    }

    public class ProcDataChangeMode {
        public WorkMode NewMode;

        public WorkMode OldMode;
    }

    public class ProcDataChangeTool {
        public bool ActiveControl;

        public bool ChangeActive;

        public bool ChangeDistance;

        public bool DistanceControl;

        public double Feed;

        public int Index;

        public double MaxDistance;

        public int MaxTools;

        public double MinDistance;

        public string Message;

        public string MessageActive;

        public string MessageDistance;

        public double Offset;

        public bool Pack;

        public bool Parking;

        public ChangeToolReason Reason;

        public bool Skip;

        public double ToolDist;

        public double[] ToolList;

        public int ToolMask;

        public double NextX;

        public double NextY;
    }

    public class ProcDataCutOff {
        public bool ChangeKerf;

        public double AbrasiveWaterDelay;

        public Compensation Kerf;

        public bool EndWithLowPressure;

        public bool Etching;

        public double DelayTime;

        public int ToolMask;

        public bool UseAbrasive;

        public bool WACode;
    }

    public class ProcDataDrilling {
        public string Attribute;

        public double Depth;

        public DrillMarkType DrillByType;

        public double Feed;

        public int SequenceCount;

        public int Index;

        public int RPM;

        public double Step;

        public double DrillFeed;

        public Point2d Position;

        public double Z;

        public double HoleDiameter;
    }

    public class ProcDataFooter {
        public double TotalCuttingLength;

        public double TotalSeconds;

        public string RunTime;

        public string DORROTRAVersion;

        public bool AutoPumpStop;

        public double RawParkX;

        public double RawParkY;
    }

    public class ProcDataFinal {}

    public class ProcDataFeedMode {}

    public class ProcDataInkjetText {
        public double Angle;

        public double Length;

        public double Height;

        public string Font;

        public string Text;

        public Point2d Center;

        public double Z;

        public double EndFeed;
    }

    public class ProcDataLine {
        public double A;

        public double AMotor;

        public double B;

        public double BMotor;

        public bool HaveAB;

        public double C;

        public double Delta;

        public double Feed;

        public double FeedEnd;

        public SegmentFlags Flags;

        public double FeedStart;

        public int Kerf;

        public double Length;

        public double Slope;

        public Vector3d TargetDir;

        public Point2d Pos;

        public double Z;

        public int ZRef;
    }

    public class ProcDataMarkOn {}

    public class ProcDataBeginPart {
        public string Name;

        public string Customer;

        public string Date;

        public int Quantity;

        public bool Connected;

        public int ID;

        public Extents2d Extents;

        public string OrderAttribute;
    }

    public class ProcDataPiercing {
        public string Attribute;

        public int Pressure;

        public bool Circular;

        public double CircularFeed;

        public double CircularRadius;

        public double CircularTurns;

        public PiercingFlags Flags;

        public double Delay;

        public EdgeType Edge;

        public int AbrasiveFlow;

        public bool HighPressure;

        public int Kerf;

        public bool EndWithLowPressure;

        public bool LowHigh;

        public double MaxSlope;

        public bool Etching;

        public PiercingMode PiercingMode;

        public int Side;

        public bool SpeedRamp;

        public bool TACFlag;

        public double Time;

        public bool UseAbrasive;

        public bool UseBevel;

        public bool UseBevelTAC;

        public bool UseTAC;

        public bool VacuumAssist;

        public double VacuumDelay;

        public bool WACode;
    }

    public class ProcDataQuality {
        public bool InitialQuality;

        public Quality Quality;

        public double StraightFeed;
    }

    public class ProcDataRapid {
        public double C;

        public double Feed;

        public RapidReason Reason;

        public Point2d Pos;

        public double Z;
    }

    public class ProcDataRewind {}

    public class ProcDataRotax {}

    public class ProcDataStartRapid {}

    public class ProcDataStop {
        public string Message;

        public bool Conditional;

        public StopReason Reason;
    }

    public class ProcDataTilt {
        public double A;

        public double B;

        public double C;

        public TiltReason Reason;
    }

    public class ProcDataToolUp {
        public string Message;

        public double ZFeed;

        public bool PneumaticStroke;

        public ToolUpDownReason Reason;

        public double X;

        public double Y;

        public double Z;

        public int ZMode;
    }

    public class ProcDataToolDown {
        public double ZFeed;

        public bool InitDown;

        public bool InitPartwise;

        public string Message;

        public ToolUpDownReason Reason;

        public double SensorDist;

        public SensorMode SensorMode;

        public double SensorSec;

        public bool PneumaticStroke;

        public double Z;

        public int ZMode;

        public int ZRef = 0;
    }

    public class ProcDataText {
        public double Angle;

        public string Attribute;

        public double Height;

        public double Length;

        public string Font;

        public string Text;

        public int FontType;

        public Point2d Center;
    }

    public static class PrepareProcess {
        /// <summary>
        /// This guy will execute global preprocessing. During this global preprocessing, not too much
        /// is happening. all cutting operations inside the cutorder (!) will be prepared. This happens
        /// even if they are nested several times. Nesting operations will not be processed in this
        /// early stage, since this is part of later heavy matrix algebra and data collection, which is done
        /// in the process phase.
        /// </summary>
        /// <param name="cutorder">This is the whole cutorder</param>
        /// <param name="machine">This is the machine on which the cutorder will run on</param>
        /// <param name="material">This is the material to process</param>
        /// <param name="globData">Global data during the prepare phase</param>
        /// <returns>A dictionary with prepared cuttings</returns>
        public static Dictionary<PrepCut, PreparedCutting> Execute(
            EntityCutOrder cutorder,
            Machine2 machine,
            Material2 material,
            PreparedGlobalData globData
        ) {
            var result = new Dictionary<PrepCut, PreparedCutting>();

            // decompose cutorder - there can be missing part-nodes, which mean appliances (on various positions!)
            // and raster-nodes, which mean etchings on various positions, additionally with arbitrary angle
            foreach (CutOrderNode node in cutorder.Nodes) {
                // A node without a part (a rapid only) has no properties.
                if (node.Part != null) {
                    globData.CutOrderNodesProperties[node] = GetCutorderNodeProperties(node);
                    // get the part entity, this is sure to be there
                    EntityPart entity = node.Part;
                    // check if we get a new toolchange (we do not execute this tool change here - just account)
                    globData.HandleToolConfig(node.Part.Tools);
                    // decompose part - there can be missing operations 
                    foreach (PrepBase prepBase in entity.Part.Operations) {
                        if (prepBase is PrepCut) {
                            PrepCut prepCut = prepBase as PrepCut;
                            // if we never cut this element (only once, but on various locations), get the
                            // preprocessed cutting. If the cutting is reused elsewhere, the preprocess does
                            // not happen again for this element!
                            if (!result.ContainsKey(prepCut)) {
                                PreparedCutting cut = ProcessCutting(prepCut, machine, material, globData);
                                result[prepCut] = cut;
                            }
                        }
                    }
                }
            }
            
            // done with the general preprocessing phase
            return result;
        }

        /// <summary>
        /// Collects, per cut-order node, the set of operation kinds a part holds and whether any of
        /// them allows piercing ahead of cutting.
        /// </summary>
        private static PreparedCutorderNodeProperties GetCutorderNodeProperties(CutOrderNode node) {
            var result = new PreparedCutorderNodeProperties();
            // decompose part - there can be missing operations 
            foreach (PrepBase prepBase in node.Part.Part.Operations) {
                if (prepBase is PrepCut) {
                    result.ContainedOperations |= ProcessOperations.Cutting;
                    // A cut with drilling piercing adds Drilling on top of Cutting; circular or
                    // stationary piercing marks the part as pre-piercable.
                    PiercingType pType = ((PrepCut) prepBase).Lead.Piercing;
                    if (pType == PiercingType.Drilling) {
                        result.ContainedOperations |= ProcessOperations.Drilling;
                    }
                    if ((pType == PiercingType.Circular) || (pType == PiercingType.Stationary)) {
                        result.CanDoPrePiercing = true;
                    }
                } else if (prepBase is PrepPoint) {
                    var p = prepBase as PrepPoint;
                    if (p.Type == PointType.Drilling) {
                        result.ContainedOperations |= ProcessOperations.Drilling;
                    } else if (p.Type == PointType.Marking) {
                        result.ContainedOperations |= ProcessOperations.Etching;
                    } else if (p.Type == PointType.Cutting) {
                        result.ContainedOperations |= ProcessOperations.Cutting;
                    } else if ((p.Type == PointType.Piercing) || (p.Type == PointType.Stationary)) {
                        result.ContainedOperations |= ProcessOperations.Piercing;
                        result.CanDoPrePiercing = true;
                    }
                } else if (prepBase is PrepMark) {
                    result.ContainedOperations |= ProcessOperations.Etching;
                } else if (prepBase is PrepRapid) {
                    // Do nothing here - it is only to allow appliances EARLY during the cutting operations.
                } else if (prepBase is PrepText) {
                    result.ContainedOperations |= ProcessOperations.Etching;
                } else {
                    // Any operation type not listed above stops preparation, so a new operation
                    // class has to be added here first.
                    throw new Exception("you forgot to include this case here: " + prepBase.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// This method will prepare a cut.
        /// </summary>
        /// <param name="pcut">This is the cutting to process</param>
        /// <param name="machine">This is the machine, on which the cutting will be processed</param>
        /// <param name="material">This is the material, which will be processed</param>
        /// <param name="globData">This is the global (accumulative) data over all files that will be processed. For example here you may account for global time estimations</param>
        /// <returns></returns>
        private static PreparedCutting ProcessCutting(PrepCut pcut, Machine2 machine, Material2 material, PreparedGlobalData globData) {
            var result = new PreparedCutting();

            PartPoly processResult;
            // determine whether to use server center compensation or not
            if ((machine.InternalToolCompensationI<2) || (pcut.bevel!=BevelMode.None)) {
                result.Side = Compensation.Off;
                // get polygon - offset by half the tool diameter of the machine
                processResult = pcut.Cutting(out result.lin, out result.lout, machine.ToolDiameter / 2, machine.ToolDiameter / 2, true);
            } else {
                result.Side = pcut.Compensation;
                // get polygon - tool diameter is left/right 0 - but no bevel -> server will do the compensation
                processResult = pcut.Cutting(out result.lin, out result.lout, 0, 0, true);
            }
            // Kerf always keeps the cut's own compensation, even when Side is Off, so later steps
            // can still tell the kerf direction.
            result.Kerf = pcut.Compensation;

            if (machine.FlattenAllArcs) {
                // The tolerance is clamped to at least 0.001, so a zero or negative VectorizingAcc
                // cannot drive flattening toward endless subdivision.
                result.lin = result.lin.Flatten(Math.Max(0.001, machine.VectorizingAcc), FlattenMode.LengthAndDevAngle);
                result.lout = result.lout.Flatten(Math.Max(0.001, machine.VectorizingAcc), FlattenMode.LengthAndDevAngle);
            }
            // processResult[0] assumes the cut polygon has at least one node; an empty polygon
            // would fail here before the machine type is checked.
            result.LeadFeed = processResult[0].Feed;

            // we need to get another feed for the leading speed
            if (machine.Type == MachineType.PLASMA) {
                result.LeadFeed = material.SelectedThickness.PlasmaLeadinSpeed;
            } else if (machine.Type == MachineType.GAS) {
                result.LeadFeed = material.SelectedThickness.OxyfuelLeadinSpeed;
            } else if (machine.Type == MachineType.LASER) {
                result.LeadFeed = material.SelectedThickness.LaserLeadinSpeed;
            }
            Vector3d negZAxis = -Vector3d.ZAxis;

            // MaxTilt is the largest angle between any node's tool direction and the downward
            // axis, so it stays 0 when every node points straight down.
            result.MaxTilt = 0;
            for (int i = 0; i < processResult.NodeCount; i++) {
                Vector3d tooldir = processResult[i].ToolDir;
                result.MaxTilt = Math.Max(result.MaxTilt, tooldir.Angle(negZAxis));
            }
            // Reporting the tilt after the loop lets the global MaxSlope take the largest value
            // over every cut prepared.
            globData.HandleMaxTilt(result.MaxTilt);

            // this is the cut poly WITHOUT cutting offsets, to get clear cutting
            // the bevel data is important from the polygon as well, this is why we do not need specific bevel code
            result.cutpol = processResult;

            // in addition the directional information is of importance. is the cut to the outside of the contour, to the inside or it is an open element
            result.EdgeType = CalcInsideCut(pcut);
            return result;
        }

        /// <summary>
        /// This method will determine, what the inside of a cut element is.
        /// </summary>
        /// <param name="pcut"></param>
        /// <returns></returns>
        private static EdgeType CalcInsideCut(PrepCut pcut) {
            if (pcut.Source == CuttingSource.Contour) {
                // this is an external part, we need to get the direction and whether it is to the left or the right
                if ((pcut.Index >= 0) && (pcut.Index < pcut.Part.Geometry.Count)) {
                    // A clockwise contour on an external part maps to External and any other
                    // direction to Internal.
                    if (pcut.Part.Geometry[pcut.Index].Direction == Direction.Clockwise) {
                        // clockwise = hole for external
                        return EdgeType.External;
                    } else {
                        return EdgeType.Internal;
                    }
                } else {
                    // this is an open path, since we have no cut around a direction
                    return EdgeType.Open;
                }
            } else {
                // we can not do such a thing for a command
                return EdgeType.Open;
            }
        }
    }

    public class PreparedCutting {
        /// <summary>
        /// This is the cutting polygon without any cutting offsets
        /// </summary>
        public PartPoly cutpol;
        /// <summary>
        /// This is the lead-in cutting polygon
        /// </summary>
        public Poly2d lin;
        /// <summary>
        /// This is the lead-out polygon for a cut
        /// </summary>
        public Poly2d lout;
        /// <summary>
        /// This is the kerf direction for the trail within this cut
        /// </summary>
        public Compensation Kerf;
        /// <summary>
        /// This is the side, the tool will choose, see also herein
        /// </summary>
        public Compensation Side;
        /// <summary>
        /// This is the maximum tilt within this cutting movement
        /// </summary>
        public double MaxTilt;
        /// <summary>
        /// This is the feed for the leading action before the actual trail order starts. For example, for plasma, this will be the plasma leadin speed, for example
        /// </summary>
        public double LeadFeed;
        /// <summary>
        /// This is the type of edge:
        /// External means that this element is on an external part / to the outside of a vectorized part
        /// Internal means that this element is on the inside of a vectorized part
        /// Open means that this element is not part of a vectorized part (due to an open pth or if the processor is unable to calculate the correct state due to the concept of an acad path)
        /// </summary>
        public EdgeType EdgeType;
    }

    public class PreparedCutorderNodeProperties {
        public ProcessOperations ContainedOperations;

        public bool CanDoPrePiercing;
    }

    public class PreparedGlobalData {
        /// <summary>
        /// This is the total maximum tilt ANYWHERE within this cuttign operation
        /// </summary>
        public double MaxSlope = 0.0;

        /// <summary>
        /// This is the total expected number of toolchanges
        /// </summary>
        public int NumToolChanges = 0;

        /// <summary>
        /// This is the current tool. We asume, that the currently mounted tool is always in synch with the last tool that we have seen, since we 
        /// will ALWAYS do a tool change after a tool has been mounted and unmounted. 
        /// This tool is NOT the actively used tool by the machine, but the mounted tool, which can differ for migrating processes
        /// </summary>
        private ToolConfig currentToolConfig = null;

        /// <summary>
        /// Counts tool changes as configs arrive in order; a change is counted when the config
        /// differs from the last one, including the first non-null config.
        /// </summary>
        public void HandleToolConfig(ToolConfig cfg) {
            // A null config after a non-null one counts as a change, so a part without tools does
            // not silently reuse the previous tool; repeated nulls count nothing.
            if (cfg == null) {
                // apparently a difference, we need to do a toolchange (because we do not want to get the remaining tool used)
                if (currentToolConfig!=null) NumToolChanges++;
                currentToolConfig = null;
                return;
            } 
                
            // Equality is by Equals, so two distinct but equal config objects in a row count no
            // change.
            if ((currentToolConfig==null) || (!currentToolConfig.Equals(cfg))) {
                // apparently a difference, we need to do a toolchange (because we do not know what is the mounted tool)
                NumToolChanges++;
            }
            currentToolConfig = cfg;
        }

        public void HandleMaxTilt(double tilt) {
            if (tilt > MaxSlope) MaxSlope = tilt;
        }

        /// <summary>
        /// This is the cutorder properties
        /// </summary>
        public Dictionary<CutOrderNode, PreparedCutorderNodeProperties> CutOrderNodesProperties = new Dictionary<CutOrderNode, PreparedCutorderNodeProperties>();

        private Vector3d negZAxis = -Vector3d.ZAxis;
    }

    public static class Utils {
        /// <summary>
        /// This method will retrieve the cutorder entity for the preliminary process
        /// </summary>
        /// <param name="cutorder">This is the cutorder found</param>
        /// <returns>true, if a cutorder was found, false otherwise</returns>
        public static bool GetCutOrder(out EntityCutOrder cutorder, Machine2 mac) {
            cutorder = null;
            int cnt = 0;
            int selcnt = 0;
            LinkListNode<Entity> selcut = null;
            LinkListNode<Entity> foundcut = null;
            // the selected cutorder node
            // we need to find all cutorders
            CoreAPI.TraverseEntities((e) => {
                if (e.Data is EntityCutOrder) {
                    if (e.Data.Selected) { selcnt++; selcut = e; }
                    cnt++; foundcut = e;
                }
            });
            // The extents collect every selected part, so the zero corner and the sheet test cover
            // the whole new cut order.
            Extents2d ext = new Extents2d();
            if (cnt == 1) {
                return EntityToCutorder(foundcut, out cutorder);
            } else if ((cnt > 1) && (selcnt == 1)) {
                return EntityToCutorder(selcut, out cutorder);
            } else if (cnt == 0) {
                // get all parts with a cutting operation defined for it
                List<LinkListNode<Entity>> parts = CamAPI.SelectParts();
                if ((parts == null) || (parts.Count == 0)) {
                    return false;
                }
                // need to create a new cutorder
                cutorder = new EntityCutOrder();
                foreach (LinkListNode<Entity> p in parts) {
                    EntityPart ep = p.Data as EntityPart;
                    // Only parts with at least one operation join the cut order, but every
                    // selected entity, part or not, widens the extents.
                    if ((ep != null) && (ep.Part.OperationsCount > 0)) {
                        cutorder.Add(p);
                    }
                    if (ep == null) {
                        // should be a marking or something
                        ext.Append(p.Data.Extents);
                    } else {
                        ext.Append(p.Data.Extents);
                    }
                }
                if (cutorder.Nodes.Count > 0) {
                    // get all sheets
                    // check if the created cutorder is on a sheet. If not, use the global coordinate system
                    var sheets = CamAPI.FindAllSheets();
                    bool inside = false;
                    // Every overlapping sheet overwrites the zero point, so with several
                    // overlapping sheets the last one found wins.
                    foreach (EntitySheet s in sheets) {
                        if (s.Extents.Overlaps(ext)) {
                            inside = true;
                            cutorder.ZeroPoint = ZeroCorner(s.Extents, mac);
                        }
                    }
                    // Without an overlapping sheet, or when the machine ignores sheets, the zero
                    // point falls back to the corner of the parts' own extents.
                    if ((!inside) || (mac.IgnoreSheets)) {
                        cutorder.ZeroPoint = ZeroCorner(ext, mac);
                    }
                    // Sorting runs over the whole node range from 0 to Count - 1, which is safe
                    // here because Count is above zero in this branch.
                    cutorder.Sort(new PointSortClosest(), 0, cutorder.Nodes.Count - 1, true, true);
                    // Zone detection is a per-machine user setting, read from a config named "z"
                    // plus the machine name and defaulting to off.
                    using (UserConfig uc = new UserConfig("z" + mac.Name, false, false)) {
                        cutorder.ZoneDetection = uc.Bool("zone", false);
                    }
                    if (cutorder.ZoneDetection) {
                        cutorder.ZoneDetect();
                    }
					
                    // The new cut order is added to the current drawing and redrawn before it is
                    // returned, so it persists as a normal entity.
                    CoreAPI.AddEntity(CoreAPI.CurrentDrawing, cutorder);
                    CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
                    return true;
                } else {
                    cutorder = null;
                    return false;
                }
            } else {
                // we need to select a node now
                LinkListNode<Entity> node;
                // Returns false whenever the pick is not OK, for example if it is cancelled.
                var result = CoreAPI.SelectEntity(out node, LTF.SelectCutOrder, null, e => e is EntityCutOrder);
                if (result != InputResult.OK) {
                    return false;
                }
                return EntityToCutorder(node, out cutorder);
            }
        }

        private static bool EntityToCutorder(LinkListNode<Entity> foundcut, out EntityCutOrder cutorder) {
            cutorder = null;
            if (foundcut.Data is EntityCutOrder) {
                cutorder = foundcut.Data as EntityCutOrder;
            }
            return cutorder != null;
        }

        private static ZeroPoint ZeroCorner(Extents2d ext, Machine2 mac) {
            // An unknown corner value falls back to the upper right, the same as UpperRight.
            switch (mac.DefaultZeroCorner) {
                case SheetCorner.LowerLeft:
                    return new ZeroPoint(ext.BottomLeft);
                case SheetCorner.LowerRight:
                    return new ZeroPoint(ext.BottomRight);
                case SheetCorner.UpperLeft:
                    return new ZeroPoint(ext.TopLeft);
                case SheetCorner.UpperRight:
                    return new ZeroPoint(ext.TopRight);
                case SheetCorner.Origo:
                    return new ZeroPoint(0, 0);
                default:
                    return new ZeroPoint(ext.TopRight);
            }
        }

        /// <summary>
        /// Returns the high-pressure abrasive feed for a quality; qualities above 4 use the
        /// feed-rate formula scaled by the machine speed factor, lower ones use the table.
        /// </summary>
        public static double GetAWJFeed(Machine2 mac, Material2 mat, double thickness, int qual) {
            if (mat.SelectedThickness.AWJAutomatic) {
                // Above quality 4 the value is not a Quality member lookup but a rate computed
                // from the number, scaled by GetAWJSpeedFactor.
                if (qual > 4) {
                    return Abrasive2.FeedRate(mac, mat, qual, thickness) * mac.GetAWJSpeedFactor();
                }
                double highs;
                double lows;
                int flow;
                double feed;
                double p;
                // Only the high-pressure speed is returned; the low speed, flow, feed and p
                // outputs are discarded, and the thickness argument is not passed on here.
                Abrasive2.SpeedInfo(mat, mac, (Quality)qual, out highs, out lows, out flow, out feed, out p);
                return highs;
            }
            // Without automatic abrasive data the older rate and table paths are used, with the
            // same quality split at 4.
            if (qual > 4) {
                return Abrasive2.FeedRateOld(mac, mat, qual, thickness) * mac.GetAWJSpeedFactor();
            }
            Abrasive abrasive = new Abrasive(mat, mac);
            return abrasive.GetFeed((Quality)qual, thickness, true).High;
        }
    }
}
