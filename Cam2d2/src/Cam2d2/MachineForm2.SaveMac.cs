/*
 * Copies the settings on a machine-setup form into the shared mac object, and keeps the form's
 * enabled and visible states in step with its checkboxes and lists. SaveMac reads the controls
 * field by field, and picks between two control sets for the head and the AWJ delays depending on
 * the DORROTRA2 checkbox. It then reconciles the AWJ selections against the lists it has just
 * rebuilt. UpdateLogic is the single place that enables or hides dependent controls, and most
 * event handlers just call it again. On first show the form builds its page list, restores the
 * last tab from UserConfig and calls LoadMac. Closing the form writes the tab index back to
 * UserConfig.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace Cam2d2
{
	public partial class MachineForm2 : Form, IHelpIDOverride
	{
		/// <summary>
		/// Writes every control value into mac. The ShortestLine control is adjusted first, because
		/// its value is read again further down as MinLineLength. Several fields are cut down to
		/// the tool count, and the AWJ orifice, tube and quality are checked against the lists
		/// rebuilt here, so those checks must stay at the end.
		/// </summary>
		void SaveMac()
		{

			// Keeps the shortest line at no less than five units of the last printed movement
			// decimal. With DecimalesMovement at 3 the floor is 5 * 10^-3 = 0.005, so a value of
			// 0.001 becomes 0.005. The control is changed as well as the saved value.
			ShortestLine.Value = Math.Max(ShortestLine.Value,5 * Math.Pow(10,-(double)DecimalesMovement.Value));
				
			//Control -> Class

			mac.UseDORROTRA2LSP = UseDorrotra2.Checked;

			mac.Password = Password.Text;
			mac.ActivatePassword = ActivatePassword.Checked;
			mac.SizeX = SizeInX.Value;
			mac.SizeY = SizeInY.Value;
			// The combo's item order must match the ToolDirection enum order, because the index is
			// cast directly to the enum.
			mac.ToolDirection = (ToolDirection)comboBox1.SelectedIndex;
			mac.BarLength = BarLength.Value;

			// 6 Axis data

			mac.HeadMinTiltSixAxis = HeadMinTiltSixAxis.Value;

			// With DORROTRA2 the head limits come from the selected head definition (CurHead), not
			// from the individual controls. The else branch reads the older per-field controls.
			// Both branches write the same mac fields, so only one set of controls is ever saved.
			if (mac.UseDORROTRA2LSP)
			{
				// Without a selected head definition, a default HeadDefinition is created so that
				// the CurHead reads below return its default limits.
				if (CurHead == null) CurHead = new HeadDefinition();
				mac.HeadDefinition = Head2Type.Text;
				// Index 0 stands for no static head, so the stored name is left empty for that
				// item.
				if (Head2TypeStatic.SelectedIndex > 0)
				{
					mac._staticheadDefinitionName = Head2TypeStatic.Text;
				}			
				else
				{
					mac._staticheadDefinitionName = "";
				}
				mac.HeadPos = Head2Rotation.SelectedIndex;
				mac.HeadMaxTilt = CurHead.MaxTilt;
				mac.HeadMinTilt = CurHead.MinTilt;
				mac.HeadPrimaryParkingAngle = Head2ParkingPos.Value;
				mac.StandoffDistance = StandoffDistance.Value; 
				mac.StandoffStartAngle = StandoffStartAngle.Value;
				// The default tool is capped at the tool count. For example, a default tool of 5
				// with 3 tools is saved as 3.
				mac.HeadDefaultTool = Math.Min((int)Head2DefaultTool.Value,(int)NumberOfTools.Value);
				mac.DefaultTAC = Head2TacOn.Checked;
				mac.FlattenBevelArcs = Head2VectorizeArcs.Checked;
				mac.ClampTAC = CurHead.ClampTAC;
				mac.TiltForwardMin = CurHead.TiltForward;			
				mac.ControllerAngleInterpolation = Head2AngleInterpolation.Checked;
				mac.DangerZoneUse = DangerZoneUse.Checked; 
				mac.DangerJetLength = DangerJetLength.Value;
				mac.HeadKinematic = Head2AngleDefinition.SelectedIndex; 
				mac.HeadPrimaryReversed = Head2ReversePrimaryAxis.Checked;
				mac.HeadSecondaryReversed = Head2ReverseSecondaryAxis.Checked;
				mac.Has5XKinematics = Has5X.Checked; 
				mac.RTCPUse = Head2UseRTCP.Checked;
				mac.RTCPExpectX = Head2RTCPEX.Value;
				mac.RTCPExpectY = Head2RTCPEY.Value;
				mac.RTCPMeasureX = Head2RTCPMX.Value; 
				mac.RTCPMeasureY = Head2RTCPMY.Value;
				mac.RTCPIH[0] = Head2RTCPIH1.Value;
				mac.RTCPIH[1] = Head2RTCPIH2.Value;
				mac.RTCPIH[2] = Head2RTCPIH3.Value;
				mac.RTCPIH[3] = Head2RTCPIH4.Value;
				mac.RTCPIH[4] = Head2RTCPIH5.Value;
				mac.RTCPIH[5] = Head2RTCPIH6.Value;
				mac.RTCPIH[6] = Head2RTCPIH7.Value;
				mac.RTCPIH[7] = Head2RTCPIH8.Value;
				// The head definition marks an unbounded primary axis, while mac stores whether
				// limits apply, so the flag is inverted here. The older branch reads the same
				// meaning straight from a checkbox.
				mac.HeadPrimaryAxisLimitations = !CurHead.MajorInfinite; 
				mac.HeadSecondaryPrefer = CurHead.MinorMode; 
				mac.HeadPrimaryMax = CurHead.MajorMax; 
				mac.HeadPrimaryMin = CurHead.MajorMin;
				mac.MaxForbiddenTilt = CurHead.MaxForbiddenRot;
			}
			else
			{
				mac.StandoffDistance = StandoffDistance_1.Value;
				mac.StandoffStartAngle = StandoffStartAngle_1.Value;
				mac.HeadMaxTilt = HeadSecondaryTilt.Value;
				mac.HeadMinTilt = HeadMinTilt.Value;
				mac.HeadPrimaryParkingAngle = HeadParkingPosition.Value;
				mac.HeadDefaultTool = Math.Min((int)HeadDefaultTool.Value,(int)NumberOfTools.Value);
				mac.DefaultTAC = TACOn.Checked;
				mac.FlattenBevelArcs = ArcVectors.Checked; 
				mac.ClampTAC = ClampTAC.Checked;
				mac.TiltForwardMin = TiltForwardMin.Checked;			
				mac.ControllerAngleInterpolation = AngleInterpolation.Checked;
				mac.HeadKinematic = HeadKinematic.SelectedIndex; 
				mac.HeadPrimaryReversed = HeadPrimaryReversed.Checked;
				mac.HeadSecondaryReversed = HeadSecondaryReversed.Checked;
				mac.RTCPUse = UseRTCP.Checked;
				mac.RTCPExpectX = RTCPEX.Value;
				mac.RTCPExpectY = RTCPEY.Value;
				mac.RTCPMeasureX = RTCPMX.Value; 
				mac.RTCPMeasureY = RTCPMY.Value;
				mac.RTCPIH[0] = RTCPIH1.Value;
				mac.RTCPIH[1] = RTCPIH2.Value;
				mac.RTCPIH[2] = RTCPIH3.Value;
				mac.RTCPIH[3] = RTCPIH4.Value;
				mac.RTCPIH[4] = RTCPIH5.Value;
				mac.RTCPIH[5] = RTCPIH6.Value;
				mac.RTCPIH[6] = RTCPIH7.Value;
				mac.RTCPIH[7] = RTCPIH8.Value;
				mac.HeadPrimaryAxisLimitations = HeadPrimaryLimit.Checked; 
				mac.HeadSecondaryPrefer = HeadSecondaryPrefer.SelectedIndex; 
				mac.HeadPrimaryMax = HeadPrimaryMax.Value; 
				mac.HeadPrimaryMin = HeadPrimaryMin.Value;
				mac.MaxForbiddenTilt = MaxForbiddenTilt.Value;
			}

			mac.HeadType = HeadType.SelectedIndex;
			mac.HeadDir = HeadDir.SelectedIndex;
			// The tilt is typed as free text and parsed by Format.ParseReal rather than read from
			// a numeric control.
			mac.HeadTiltAngle = Format.ParseReal(HeadTilt.Text);
			mac.CoordinateToFirstToolNew = CoordinateToFirst.Checked;
			mac.ToolOutsideDiameter = ToolOutsideDiameter.Value;
			mac.ToolQuantity = (int)NumberOfTools.Value;
			mac.ToolDistance = ToolDistance.Value;
			mac.ToolDistanceByController = CNCMovableToolDistance.Checked;
			mac.ToolMovingSpeed = MovingSpeed.Value;
			mac.ToolMaxDistance = MaxToolDistance.Value;
			mac.ToolMinDistance = MinToolDistance.Value;
			mac.ToolClosestDistance = ClosestToolSpacing.Checked;
			mac.ToolPark = ParkNonUsedTools.Checked;
			mac.ToolActiveByController = AutomaticToolSelection.Checked;
			mac.ZFixed = FixedZAxis.Checked;
			mac.ZMovable = MovableZAxis.Checked;
			mac.Zbase = ZAxisZero.SelectedIndex;
			mac.ZMaxMovement = MaxZAxisMovement.Value;
			mac.ZMovableQuantity = (int)NumberOfZAxis.Value;
			mac.ZSpeed = ZAxisSpeed.Value;
			mac.ZAcceleration = ZAxisAcceleration.Value;
			mac.ZPneumaticStroke = ZAxisPneumaticStroke.Checked;
			mac.ZSensorToZero = ZSensorToZero.Checked;
			mac.ZPiercingCNC = ZPiercingCNC.Checked;
			mac.ZPiercingSensor = ZPiercingSensor.Checked;
			mac.ZMinMovement = ZMinMovement.Value;
			mac.ZSensor = ZAxisSensor.Checked;
			mac.ZMeasure = ZAxisMeasure.Checked;
			mac.ZMeasureMaxPoints = (int)ZMeasureMaxPoints.Value;
			mac.ZMeasureXOffset = ZMeasureXOffset.Value;
			mac.ZMeasureYOffset = ZMeasureYOffset.Value;
			mac.ZMeasureStartDistance = ZMeasureStartDistance.Value;
			// Sensor type 2 is the fallback when neither of the first two height-sensor options is
			// checked. Z-axis type 2 below works the same way.
			mac.ZSensorType = 2;
			if (ByHeightSensor1.Checked) mac.ZSensorType = 0;
			else if (ByHeightSensor2.Checked) mac.ZSensorType = 1;
			mac.ZAxisType = 2;
			if (MovableZ1.Checked) mac.ZAxisType = 0;
			else if (MovableZ2.Checked) mac.ZAxisType = 1;
			mac.MeasureOffsetbyController = MeasureOffsetbyController.Checked;
			mac.AxisDirection = AxisDirection.SelectedIndex;
			mac.AxisSwapG2G3 = SwapG2G3.Checked;
			mac.GridHor = GridHor.Checked;
			mac.GridDist = GridDist.Value;
			mac.UseClamps = UseClamps.Checked;
			mac.ClampLeft = ClampLeft.Value;
			mac.ClampRight = ClampRight.Value;
			mac.ClampBottom = ClampBottom.Value;
			mac.ClampTop = ClampTop.Value;
			mac.SimUse = SimUse.Checked;
			mac.SimHeight = SimHeight.Value;
			mac.SimWidth = SimWidth.Value;
			mac.SimLeft = SimLeft.Value;
			mac.SimRight = SimRight.Value;
			mac.SimBottom = SimBottom.Value;
			mac.SimTop = SimTop.Value;
			mac.MarkingSpecial = MarkingCuttingTool.Checked;
			mac.SpecialOffsetByController = SpecialOffsetController.Checked;
			mac.SpecialXOffset = SpecialXOffset.Value;
			mac.SpecialYOffset = SpecialYOffset.Value;
			mac.SpecialZOffset = SpecialZOffset.Value;
			// The special, inkjet and drilling tool positions are each capped at the tool count,
			// in the same way as the head default tool.
			mac.SpecialOnTool = Math.Min((int)SpecialToolPos.Value,(int)NumberOfTools.Value);
			mac.Inkjet = MarkingSpecial.Checked;
			mac.InkjetOffsetByController = MarkingOffsetController.Checked;
			mac.InkjetXOffset = MarkXOffset.Value;
			mac.InkjetYOffset = MarkYOffset.Value;
			mac.InkjetZOffset = MarkZOffset.Value;
			mac.InkjetOnTool = Math.Min((int)MarkToolPos.Value,(int)NumberOfTools.Value);
			mac.LabelFont = MarkingFontLabel.Text;
			mac.LabelHeight = MarkingLabelHeight.Value;
			mac.LabelDirection = MarkingLabelDir.SelectedIndex;
			mac.InkjetSpeed = InkjetSpeed.Value;
			mac.HasDrillingTools = HasDrillingTools.Checked;
			mac.DrillingOffsetByController = DrillOffsetController.Checked;
			mac.DrillAjustableOffsets = DrillAdjustableOffsets.Checked;
			mac.DrillingXOffset = DrillXOffset.Value;
			mac.DrillingYOffset = DrillYOffset.Value;
			mac.DrillingZOffset = DrillZOffset.Value;
			mac.DrillingOnFirst = DrillOnFirst.Checked;
			mac.DrillingOnTool = Math.Min((int)DrillToolPos.Value,(int)NumberOfTools.Value);
			mac.DrillingExtraDelay = DrillingExtraDelay.Value;
			
			// Speeds

			mac.SpeedRapid = RapidSpeed.Value;
			mac.SpeedAcceleration = Acceleration.Value;
			mac.CentripetalAcceleration = Centripital.Value;
			mac.EnableCentripetal = EnableCentripital.Checked;
			mac.SpeedMaxCutting = MaxCuttingSpeed.Value;
			mac.SpeedMinCutting = MinCuttingSpeed.Value;
			mac.HeadPrimaryMaxSpeed = MaxSpeedPrimary.Value;
			mac.HeadSecondaryMaxSpeed = MaxSpeedSecondary.Value;
			mac.AxisAcceleration = AxisAcceleration.Value;
			mac.ClampLinearFeed = ClampLinearFeed.Checked;
			// FixedSpeed takes precedence over SpeedInterpolationCNC, and ByMachine is used when
			// neither is checked.
			mac.SpeedMode = (FixedSpeed.Checked) ? SpeedMode.FixedSpeed : ((SpeedInterpolationCNC.Checked) ? SpeedMode.ByCNC : SpeedMode.ByMachine);
			mac.SixAxisSpeedDecimals = (int)DecimalsSpeedTimes.Value;
				
			//Post Processor
			
			mac.UseDORROTRA2LSP = UseDorrotra2.Checked;
			mac.PPName = Postprocessor.Text;
			// Stored as 0 for sheet, 1 for drawing and 2 for any other choice. UpdateLogic ties
			// the prefix and length fields to the SuggestNumber option.
			mac.PPOutputFilename = (SuggestSheet.Checked) ? 0 : ((SuggestDrawing.Checked) ? 1 : 2);
			mac.PPFilePrefix = FilePrefix.Text;
			mac.PPFileLength = (int)MaxNameLength.Value;
			// The extension is trimmed, and a leading dot is added when it is missing, so "nc" is
			// saved as ".nc". An empty extension stays empty.
			mac.PPFileExtension = FileExtension.Text.Trim();
			if (mac.PPFileExtension.Length > 0 && mac.PPFileExtension[0] != '.') 
				mac.PPFileExtension = "."+mac.PPFileExtension;

			//Conversion
			
			mac.MinLineLength = ShortestLine.Value;
			mac.MinChordLength = ShortestChorda.Value;
			mac.MaxRadius = LargestRadius.Value; 
			mac.MinRadius = SmallestRadius.Value; 
			mac.VectorizingAcc = VectorizingAccuracy.Value;
			mac.IncrementalCircleCenter = IncrementalCircleCenter.Checked;
			mac.InternalToolCompensationI = UseDORROTRAToolComp.SelectedIndex; 
			mac.CuttingSpeedToolCenter = CuttingSpeedCenter.Checked;
			mac.AddExtraMovement = AddExtraMovement.Checked; 
			mac.FlattenAllArcs = FlattenArcs.Checked; 
			mac.DivideLongObjects = DivideLongObjects.Checked; 
			mac.LongestLine = LongestLine.Value;
			mac.LargestSegmentAngle = LargestSegmentAngle.Value;
			mac.ToolpathOptimizerVecAngAcc = TO_VecAngAcc.Value;
			mac.DecimalsMovement = (int)DecimalesMovement.Value; 
			mac.DecimalsSpeed = (int)DecimalesSpeed.Value; 
			mac.DecimalsDelay = (int)DecimalesDelays.Value; 
			mac.DecimalsAngles = (int)DecimalesAngles.Value;
			mac.SupressTrailingZeroes = SupressZeros.Checked; 
			mac.SupressTrailingDots = SupressDots.Checked; 
			mac.UseLineNumbers = UseLineNumbers.Checked; 
			// Line numbering start and increment are read as integers through IntValue, not
			// through the decimal Value.
			mac.LineNumberStart = StartNumber.IntValue; 
			mac.LineNumberIncrement = Increment.IntValue; 
			mac.OutputUnit = OutputUnit.SelectedIndex; 
			mac.Encoding = Encoding.SelectedIndex; 
			mac.MaxToolDiameter = GeometryOptimization.Value;
			// The current tool diameter is lowered to the new maximum when it is larger. For
			// example, a maximum of 2 with a diameter of 3 saves the diameter as 2.
			if (mac.MaxToolDiameter < mac.ToolDiameter) mac.ToolDiameter = mac.MaxToolDiameter;

			// Type
			
			if (AWJ.Checked) mac.Type = MachineType.AWJ;
			else if (Water.Checked) mac.Type = MachineType.WATER;
			else if (Plasma.Checked) mac.Type = MachineType.PLASMA;
			else if (Oxyfuel.Checked) mac.Type = MachineType.GAS;
			else mac.Type = MachineType.LASER;

			// Water

			mac.WaterMaxPumpPressure = WaterPumpPressure.Value;
			mac.WaterPumpOnOffCNC = WaterPumpOnOffCNC.Checked;
			mac.WaterDelayAfterPiercing = WaterDelayAfterPiercing.Value;
			mac.WaterDelayAfterCutting = WaterDelayAfterCutting.Value;
			mac.WaterDelayExtra = WaterReportExtra.Value;
			
			// AWJ

			mac.AWJSpeedFactor = AWJSpeedFactor.Value;
			mac.AWJPumpSize = AWJPumpSize.Value;
			mac.AWJMaxPumpPressure = AWJMaxPumpPressure.Value;
			mac.AWJMinPumpPressure = AWJMinPumpPressure.Value;
			mac.AWJPressureLoss = AWJPressureLoss.Value;
			mac.AWJMinAbrasive = AWJMinAbrasive.Value;
			mac.AWJMaxAbrasive = AWJMaxAbrasive.Value;
			mac.AWJPumpOnOfCNC = PumpOnOffCNC.Checked;
			// Each three-way radio group maps to 0, 1 or 2, and the last value is used when
			// neither of the first two buttons is checked.
			if (PumpPressureCNC0.Checked) mac.AWJPumpPressureCNCi = 0;
			else if (PumpPressureCNC1.Checked) mac.AWJPumpPressureCNCi = 1;
			else mac.AWJPumpPressureCNCi = 2;
			mac.AWJBleedOutI = (BleedOut0.Checked) ? 0 : 1;
			if (AbrasiveFlowManually.Checked) mac.AWJAbrasiveFlowCNCI = 0;
			else if (AbrasiveFlowHighAndLow.Checked) mac.AWJAbrasiveFlowCNCI = 1;
			else mac.AWJAbrasiveFlowCNCI = 2;
			mac.AWJWaterAbrasiveSeparate = WaterAbrasiveSeparateCodes.Checked;
			// Each list is cleared and refilled with the checked items only. The checked positions
			// are used directly as indices into Orifices, Tubes and mac.Qualities, so the list
			// boxes must show their items in the same order as those collections.
			mac.AWJAvailableOrifices.Clear();
			foreach (int i in AWJOrifices.CheckedIndices)
			{
				mac.AWJAvailableOrifices.Add(Machine2.Orifices[i]);
			}
			mac.AWJAvailableMixingTubes.Clear();
			foreach (int i in AWJMixingTubes.CheckedIndices)
			{
				mac.AWJAvailableMixingTubes.Add(Machine2.Tubes[i]);
			}
			mac.AWJAvailableQualities.Clear();
			foreach (int i in AWJAbrasiveQualities.CheckedIndices)
			{
				mac.AWJAvailableQualities.Add(mac.Qualities[i]);
			}
			// DORROTRA2 and DORROTRA1 use separate control sets for the AWJ delays. Some fields are
			// written only by one branch, so the others keep their previous values.
			if (mac.UseDORROTRA2LSP) //DORROTRA2 variables	
			{				
				mac.VacuumAssist = VacuumAssist.Checked;	
				mac.VacuumOnDelay = VacuumDelay.Value;
				mac.AbrasivePreLoad = AbrasivePreLoad.Value;
				mac.AWJDelayOpenValve = AWJDelayOpenValve.Value; 
				mac.AWJDelayAbrasiveWaterOn = AWJDelayAbrasiveWaterOn.Value;
				mac.AWJDelayAbrasiveWaterOff = AWJDelayAbrasiveWaterOff.Value; 
				mac.AWJDelayAfterCutting =  AWJDelayAfterCutting.Value;
				mac.AWJFlyingAbrasive =  FlyingAbrasive.Checked;
				mac.AWJSensoringTime = AWJSensoringTime.Value;
				mac.AWJDelayExtra =  AWJExtraDelay.Value;
				mac.AWJDelayPressureUp =  AWJPressureUp.Value; 
				mac.AWJDelayPressureDown =  AWJPressureDown.Value; 
			}
			else //DORROTRA1 Variables
			{
				mac.AWJDelayAfterCutting =  AWJDelayAfterCutting_1.Value;
				mac.AWJMarkingAbrasiveOn =  AWJMarkingAbrasiveOn.Value;
				mac.AWJMarkingAbrasiveOff =  AWJMarkingAbrasiveOff.Value;
				mac.AWJMarkingStartDelay =  AWJMarkingStartDelay.Value;
				mac.VacuumAssist = VacuumAssist_1.Checked;	
				mac.VacuumOnDelay = VacuumDelay_1.Value;
				mac.AWJDelayWaterAbrasiveOn =  AWJDelayWaterAbrasiveOn.Value;
				mac.AWJDelayWaterAbrasiveOff =  AWJDelayWaterAbrasiveOff.Value;
				mac.AWJDelayAbrasiveWaterOn =  AWJDelayAbrasiveWaterOn_1.Value;
				mac.AWJDelayAbrasiveWaterOff =  AWJDelayAbrasiveWaterOff_1.Value;
				mac.AWJDelayAfterPiercing = AWJDelayAfterPiercing.Value;
				mac.AWJSensoringTime = AWJSensoringTime_1.Value;
				mac.AWJDelayExtra =  AWJExtraDelay_1.Value;
				mac.AWJDelayPressureUp =  AWJPressureUp_1.Value; 
				mac.AWJDelayPressureDown =  AWJPressureDown_1.Value; 	
			}

			//Setup  - Tube
		
			mac.TubeDirection =  TubeDirection.SelectedIndex;		
			// Tube rotation mode is 0 by default, 1 for the V-block and 2 for the table option.
			int trm =  0;
			if (TubeRotVBlock.Checked) trm = 1;
			else if (TubeRotTable.Checked) trm = 2;
			mac.TubeRotateMode = trm;  
			mac.TubeReverseRotation =  TubeReverseRotation.Checked;
			mac.TubeAsLinear =  TubeLinearAxis.Checked;  
			mac.TubeLap =  TubeLap.Value; 
			mac.TubeVHeight = TubeVHeight.Value;
						
			//Setup - Six Axis
			mac.SixAxisExists = SixAxisExists.Checked;
			mac.SixAxisDirection = SixAxisDirection.SelectedIndex; 
			mac.SixAxisReverseRotation = SixAxisReverseRotation.Checked; 
			mac.SixAxisNoSpeedOpt = SixAxisNoSpeedOp.Checked; 
			mac.SixAxisManualRotation = SixAxisManualRotation.Checked;
			mac.SixAxisOrigo.x = SixAxisX.Value;			
			mac.SixAxisOrigo.y = SixAxisY.Value;			
			mac.SixAxisOrigo.z = SixAxisZ.Value;
			//Verify correctness
			if (mac.AWJPressure > mac.AWJMaxPumpPressure) mac.AWJPressure = mac.AWJMaxPumpPressure;
			
			bool ok = false;
			// Orifice sizes are doubles, so they are compared with Calc.Equals rather than ==.
			foreach (double ao in mac.AWJAvailableOrifices) if (Calc.Equals(mac.AWJOrifice,ao)) {ok = true; break;}
			// The orifice list is filled from the checked items just above. If the current orifice
			// is not among them, the last available one is used. With nothing checked the list is
			// empty and the current orifice is kept.
			if (!ok && mac.AWJAvailableOrifices.Count > 0) mac.AWJOrifice = mac.AWJAvailableOrifices[mac.AWJAvailableOrifices.Count-1];
			ok = false;
			// Abrasive qualities are matched by Name, not by reference, so an equal-named quality
			// counts as available.
			foreach (AbrasiveQuality aq in mac.AWJAvailableQualities) if (mac.AWJAbrasiveQuality.Name == aq.Name) {ok = true; break;}
			// Falls back to the first checked quality. An empty list keeps the current one, as with
			// the orifices.
			if (!ok && mac.AWJAvailableQualities.Count > 0) mac.AWJAbrasiveQuality = mac.AWJAvailableQualities[0];
			ok = false;
			foreach (double t in mac.AWJAvailableMixingTubes) if (Calc.Equals(mac.AWJMixingTube,t)) {ok = true; break;}
			// Falls back to the last checked mixing tube. An empty list keeps the current one, as
			// with the orifices.
			if (!ok && mac.AWJAvailableMixingTubes.Count > 0) mac.AWJMixingTube = mac.AWJAvailableMixingTubes[mac.AWJAvailableMixingTubes.Count-1];
		}

		/// <summary>
		/// Recomputes which controls are enabled or visible from the current checkbox, radio and
		/// combo states. It has no side effects on mac, so any handler can call it again whenever
		/// an input changes. Most of the form's change handlers do nothing else.
		/// </summary>
		void UpdateLogic()
		{		
			Password.Enabled = ActivatePassword.Checked;
			// Settings that only make sense with several tools are enabled only when there are at
			// least two tools.
			panel15.Enabled = NumberOfTools.Value > 1;
			panel17.Enabled = HasDrillingTools.Checked;
			panel19.Enabled = ZAxisMeasure.Checked;
			panel16.Enabled = MarkingSpecial.Checked;
			panel10.Enabled = MarkingCuttingTool.Checked;
			// The chained assignment gives the label and its field the same Enabled state from one
			// checkbox.
			label84.Enabled = HeadPrimaryMin.Enabled = HeadPrimaryLimit.Checked;
			label85.Enabled = HeadPrimaryMax.Enabled = HeadPrimaryLimit.Checked;
			panel20.Enabled = MovableZAxis.Checked;
			MovingSpeed.Enabled = label9.Enabled = CNCMovableToolDistance.Checked;
			// Only tool compensation mode 2 allows choosing between center and periphery cutting
			// speed. The extra movement option is open for every mode except 0.
			CuttingSpeedCenter.Enabled = UseDORROTRAToolComp.SelectedIndex == 2;
			CuttingSpeedPeriphery.Enabled = UseDORROTRAToolComp.SelectedIndex == 2;
			AddExtraMovement.Enabled = UseDORROTRAToolComp.SelectedIndex != 0;
			// The AWJ and water panels are shown or hidden rather than disabled, so only the panel
			// for the checked machine type is visible.
			panel11.Visible = AWJ.Checked;
			panel29.Visible = Water.Checked;
			// The Z-axis count is bounded by the tool count, so lowering the number of tools also
			// limits how many Z axes can be entered.
			NumberOfZAxis.Maximum = NumberOfTools.Value;
			panel27.Enabled = ZAxisSensor.Checked;
			FilePrefix.Enabled = label34.Enabled = SuggestNumber.Checked;
			MaxNameLength.Enabled = label38.Enabled = SuggestNumber.Checked;
			LongestLine.Enabled = label44.Enabled = DivideLongObjects.Checked;
			label63.Enabled = label64.Enabled =  StartNumber.Enabled = Increment.Enabled = UseLineNumbers.Checked;
			ZSensorToZero.Enabled = label79.Enabled = ZMinMovement.Enabled = ByHeightSensor3.Checked;
			// The bleed-out choice is disabled while pump pressure option 0 is checked.
			BleedOut0.Enabled = !PumpPressureCNC0.Checked;
			BleedOut1.Enabled = !PumpPressureCNC0.Checked;
			DrillToolPos.Enabled = DrillOnFirst.Checked;
			ZPiercingSensor.Enabled = ByHeightSensor3.Checked;
			ZPiercingCNC.Enabled = MovableZ3.Checked;
		}

		/// <summary>
		/// Like the other one-line handlers below, it only reruns UpdateLogic, so the dependent
		/// controls react to the new value at once.
		/// </summary>
		private void NumberOfTools_ValueChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		/// <summary>
		/// The tab headers are shrunk to near zero height, and navigation goes through comboBox2
		/// instead. Every page is kept in allpages. tabPage10 is never listed, and tabPage14 or
		/// tabPage12 is hidden depending on the DORROTRA2 mode. The control's pages are then removed
		/// so that SelectTab can show one at a time.
		/// </summary>
		private void MachineForm2_Shown(object sender, EventArgs e)
		{					
			tabControl1.ItemSize = new System.Drawing.Size(0,1);	
			pages = new List<TabPage>();
			for (int i=0; i<tabControl1.TabPages.Count; i++)
			{	
				allpages.Add(tabControl1.TabPages[i]);
				if (tabControl1.TabPages[i] != this.tabPage10 && (mac.UseDORROTRA2LSP || tabControl1.TabPages[i] != this.tabPage14) && (!mac.UseDORROTRA2LSP || tabControl1.TabPages[i] != this.tabPage12))
				{
					pages.Add(tabControl1.TabPages[i]);
					comboBox2.Items.Add(tabControl1.TabPages[i].Text);
				}
			}
			tabControl1.TabPages.Clear();			
			// Index 0 is selected first, so a valid page is shown even when the stored tab index
			// is missing or out of range.
			comboBox2.SelectedIndex = 0;	
			using ( UserConfig uc = new UserConfig(KU.DORROTRAKey(), false, false) )
			{
				// The last tab is read with 0 as its default, and it is applied only when it fits
				// the combo's current item count. That count depends on the DORROTRA2 filter
				// above.
				int i =  uc.Int(KS.LastTab,0);
				if (i >= 0 && i < comboBox2.Items.Count)
					comboBox2.SelectedIndex = i; 
			}				
			// The selected tab is shown before LoadMac fills the controls, and the window title is
			// then taken from the machine name.
			SelectTab();
			LoadMac();	
			Text = mac.Name;		
			ZAxisZero.DropDownWidth = setWidth_comboBox(ZAxisZero);
		}
		/// <summary>
		/// Returns a drop-down width wide enough for the longest item text plus a vertical scroll
		/// bar, and never narrower than the current DropDownWidth. For example, with a widest item
		/// of 180 pixels, a 17-pixel scroll bar and a current width of 150, the result is 197.
		/// </summary>
		private int setWidth_comboBox(System.Windows.Forms.ComboBox cb)
		{
			int width = 0;
			int temp = 0;
			foreach (var obj in cb.Items)
			{
				temp = System.Windows.Forms.TextRenderer.MeasureText(obj.ToString(), cb.Font).Width;
				if (temp > width)
				{
					width = temp;
				}
			}
			return Math.Max(cb.DropDownWidth,width + System.Windows.Forms.SystemInformation.VerticalScrollBarWidth);
		}

		private void SpecialMarkingTools_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		private void NoDrillingTools_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}
		
		private void UseDORROTRAToolComp_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		/// <summary>
		/// Changing the machine type also rebuilds the visible tabs, because which pages are listed
		/// depends on it as well as on the DORROTRA2 mode.
		/// </summary>
		private void AWJ_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
			SetTabs(UseDorrotra2.Checked);
		}
		
		private void RightHandRule_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			SaveMac();
		}

		private void FixedSpeed_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		private void DivideLongObjects_CheckStateChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		private void NoMovableZAxis_CheckStateChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		private void SuggestDrawing_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		private void NoMarkingTools_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		private void button3_Click(object sender, EventArgs e)
		{
			// The extra script is edited in a modal dialog. The new text is kept only when the
			// dialog returns OK, but SaveMac runs in either case.
			using (MachineExtraForm mf = new MachineExtraForm(mac.MachineExtraScript, ""))
			{
				if (mf.ShowModal() as string == KE.OK)
				{	
					mac.MachineExtraScript = mf.Text;
				}
			}
			SaveMac();
		}

		private void MachineForm2_FormClosing(object sender, FormClosingEventArgs e)
		{			
			// Stores the selected page index under the same key that MachineForm2_Shown reads, so
			// the form reopens on the same page.
			using ( UserConfig uc = new UserConfig(KU.DORROTRAKey(), false, false) )
			{
				uc[KS.LastTab] = comboBox2.SelectedIndex;				
			}
		}

		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The picture follows the chosen tool direction. An index outside the four listed
			// values leaves the current image unchanged. The axis-direction handler is then rerun,
			// so its display is refreshed as well.
			ToolDirection td = (ToolDirection)comboBox1.SelectedIndex;
			if (td == ToolDirection.LeftToRight)
				this.pictureBox1.Image = DALVEREX.DORROTRA.Glyphs.MasterToLeft;
			else if (td == ToolDirection.RightToLeft)
				this.pictureBox1.Image = DALVEREX.DORROTRA.Glyphs.MasterToRight;
			else if (td == ToolDirection.BottomToTop)
				this.pictureBox1.Image = DALVEREX.DORROTRA.Glyphs.MasterToBottom;
			else if (td == ToolDirection.TopToBottom)
				this.pictureBox1.Image = DALVEREX.DORROTRA.Glyphs.MasterAtTop;
			this.AxisDirection_SelectedIndexChanged(sender, e);
		}
		private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
		{
			// Clicking the picture steps through the four directions and wraps from 3 back to 0,
			// and an unset index of -1 becomes 0. Setting SelectedIndex raises
			// comboBox1_SelectedIndexChanged, which updates the image.
			comboBox1.SelectedIndex = (comboBox1.SelectedIndex + 1)%4;
		}
		private void UseLineNumbers_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}
		private void IncrementalPositions_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}
		private void pictureBox2_MouseDown(object sender, MouseEventArgs e)
		{
			// Steps the axis direction to the next item and wraps to the first one after the last.
			this.AxisDirection.SelectedIndex = (this.AxisDirection.SelectedIndex + 1)%this.AxisDirection.Items.Count;
		}
	}
}
