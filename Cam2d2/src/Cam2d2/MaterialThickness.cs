/*
 * Holds one material thickness's cutting settings: five quality-indexed sets of corner factors,
 * and parameter groups for the AWJ, Water, Plasma, Oxyfuel and Laser processes. The constructor
 * fills in defaults, Copy duplicates an instance with its own quality list, and
 * SaveCorners/LoadCorners move the 35 corner values to and from a flat array with a fixed layout.
 * The per-Quality lookup methods pick one value from the matching corner set, and the AWJDyn
 * methods derive widths from the stored values and Thickness. CompareTo orders instances by
 * Thickness, and ToString formats Thickness using the current drawing's unit system.
 */
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;

#pragma warning disable 1591
namespace Cam2d2
{
	/// <summary>
	/// Marked serializable. It implements the non-generic IComparable, so arrays and lists of
	/// thicknesses can be sorted with the default comparer.
	/// </summary>
	[Serializable]
	public class MaterialThickness : IComparable
	{
		/// <summary>
		/// Five corner sets of seven values each, with the prefixes XR, R, M, F and XF. The lookup
		/// methods below choose a set by Quality. The initial values here equal those in
		/// SetDefaultCorners, and the order of the seven members within each set is the slot order
		/// used by SaveCorners and LoadCorners.
		/// </summary>
		public double XRCornerFactorOuter { get; set; } = 1.0;
		public double XRCornerFactorInner { get; set; } = 0.5;
		public double XRInnerCornerAccFactor { get; set; } = 6.0;
		public double XRInnerCornerDecFactor { get; set; } = 1.0;
		public double XROuterCornerAccFactor { get; set; } = 1.0;
		public double XROuterCornerDecFactor { get; set; } = 1.0;
		public double XRStepFactor { get; set; } = 0.1;

		public double RCornerFactorOuter { get; set; } = 1.0;
		public double RCornerFactorInner { get; set; } = 0.5;
		public double RInnerCornerAccFactor { get; set; } = 6.0;
		public double RInnerCornerDecFactor { get; set; } = 1.0;
		public double ROuterCornerAccFactor { get; set; } = 1.0;
		public double ROuterCornerDecFactor { get; set; } = 1.0;
		public double RStepFactor { get; set; } = 0.1;

		public double MCornerFactorOuter { get; set; } = 1.0;
		public double MCornerFactorInner { get; set; } = 0.5;
		public double MInnerCornerAccFactor { get; set; } = 6.0;
		public double MInnerCornerDecFactor { get; set; } = 1.0;
		public double MOuterCornerAccFactor { get; set; } = 1.0;
		public double MOuterCornerDecFactor { get; set; } = 1.0;
		public double MStepFactor { get; set; } = 0.1;

		public double FCornerFactorOuter { get; set; } = 1.0;
		public double FCornerFactorInner { get; set; } = 0.5;
		public double FInnerCornerAccFactor { get; set; } = 6.0;
		public double FInnerCornerDecFactor { get; set; } = 1.0;
		public double FOuterCornerAccFactor { get; set; } = 1.0;
		public double FOuterCornerDecFactor { get; set; } = 1.0;
		public double FStepFactor { get; set; } = 0.1;

		public double XFCornerFactorOuter { get; set; } = 1.0;
		public double XFCornerFactorInner { get; set; } = 0.5;
		public double XFInnerCornerAccFactor { get; set; } = 6.0;
		public double XFInnerCornerDecFactor { get; set; } = 1.0;
		public double XFOuterCornerAccFactor { get; set; } = 1.0;
		public double XFOuterCornerDecFactor { get; set; } = 1.0;
		public double XFStepFactor { get; set; } = 0.1;

		public double LeadGap { get; set; } = 0.2;

		/// <summary>
		/// Any property not assigned here keeps the language default: 0, false or null. So a new
		/// instance has only AvailableAWJ true, SheetFileName is null, the
		/// MaxLeadLength/MinLeadLength values are 0, and PlasmaCuttingCost and PlasmaPiercingCost
		/// are 0. The Water, Oxyfuel and Laser cost pairs, by contrast, get 1.0 and 0.1.
		/// </summary>
		public MaterialThickness()
		{
			// Starting with an empty list means HasQuality and Copy can enumerate it straight
			// away; they would throw if it were null.
			AvailableQualities = new System.Collections.Generic.List<string>();
			Thickness = 1.0;
			AvailableAWJ = true;

			AWJPiercingAbrasiveFlow = 300.0;
			AWJPiercingPressure = 2000.0;
			AWJStationaryPiercing = 10.0;
			AWJCircularPiercing = 4.0;
			AWJCircularPiercingDiameter = 1.4;
			AWJCircularPiercingSpeed = 273.0;
			AWJLinearPiercingDistance = 3.0;
			AWJOvercutDistance = 3.0;
			AWJFixedSpeed = 1000.0;
			AWJCuttingAbrasiveFlow = 350.0;
			AWJCuttingAbrasiveFlowByMachine = true;
			AWJCuttingPressure = 3800.0;
			AWJCuttingPressureByMachine = true;
			AWJAutomatic = true;
			AWJFixedTAC = false;
			AWJFixedTACAngle = 0;
			AWJDynA = 20.0;
			AWJDynA1 = 20.0;
			AWJDynA2 = 20.0;
			AWJDynC = 20.0;
			AWJDynC1 = 20.0;
			AWJDynC2 = 20.0;
			// The chained assignment gives all five indexed step counts the same value of 6. The
			// next three lines do the same for the acceleration distances, deceleration distances
			// and factors.
			AWJSteps0 = AWJSteps1 = AWJSteps2 = AWJSteps3 = AWJSteps4 = 6;
			AWJAccDist0 = AWJAccDist1 = AWJAccDist2 = AWJAccDist3 = AWJAccDist4 = 10.0;
			AWJDecDist0 = AWJDecDist1 = AWJDecDist2 = AWJDecDist3 = AWJDecDist4 = 10.0;
			AWJHighFac0 = AWJHighFac1 = AWJHighFac2 = AWJHighFac3 = AWJHighFac4 = 1.0;
			AWJLowFac0 = AWJLowFac1 = AWJLowFac2 = AWJLowFac3 = AWJLowFac4 = 1.0;

			ArcFac = 1.0;
			FlatZoneRadius = 300.0;
			AWJCollarWidth = 5.0;
			AWJPartDistance = 4.0;

			WaterPiercingTime = 1.0;
			WaterPiercingDiameter = 1.0;
			WaterPiercingOvercutDistance = 3.0;
			WaterCuttingSpeed = 2000.0;
			WaterHighSpeed = 3000.0;
			WaterLowSpeed = 1000.0;
			WaterCollarWidth = 5.0;
			WaterPartDistance = 4.0;
			WaterCuttingCost = 1.0;
			// 1.0/10 is evaluated in double arithmetic, giving 0.1.
			WaterPiercingCost = 1.0/10;

			PlasmaPiercingDiameter = 5.0;
			PlasmaSpeedReduction = 50;
			PlasmaCollarWidth = 5.0;
			PlasmaPartDistance = 4.0;
			PlasmaLowRadius = 5.0;
			PlasmaHighRadius = 30.0;
			PlasmaLeadinSpeed = 1000.0;
			PlasmaCuttingSpeed = 1000.0;
			PlasmaPiercingTime = 1.0;

			OxyfuelPiercingTime = 1.0;
			OxyfuelPiercingDiameter = 5.0;
			OxyfuelLeadinSpeed = 1000.0;
			OxyfuelCuttingSpeed = 1000.0;
			OxyfuelLargeArea = 10.0;
			OxyfuelSmallArea = 3.0;
			OxyfuelSpeedReduction = 50;
			OxyfuelCollarWidth = 5.0;
			OxyfuelPartDistance = 4.0;
			OxyfuelCuttingCost = 1.0;
			OxyfuelPiercingCost = 1.0/10;


			LaserPiercingTime = 1.0;
			LaserPiercingDiameter = 2.0;
			LaserLinearPiercingDistance = 1.0;
			LaserLeadinSpeed = 1000.0;
			LaserCuttingSpeedXFast = 2000.0;
			LaserCuttingSpeedFast = 1500.0;
			LaserCuttingSpeedMedium = 1000.0;
			LaserCuttingSpeedSlow = 800.0;
			LaserCuttingSpeedXSlow = 500.0;
			LaserCollarWidth = 4.0;
			LaserPartDistance = 4.0;
			LaserCuttingCost = 1.0;
			LaserPiercingCost = 1.0/10;

			// Only the XFine angles start at -1; AWJTACRough and its variants stay 0. With the
			// other defaults, AWJDynD works out to 20 + 2·tan(1°)·1 ≈ 20.035, while AWJDynB stays
			// at 20.
			AWJTACXFine = -1;
			AWJTACXFine1 = -1;
			AWJTACXFine2 = -1;

			// The technology, options and user strings of every process start as empty strings
			// rather than null.
			AWJTechnology = "";
			AWJOptions = "";
			AWJUser = "";

			WaterTechnology = "";
			WaterOptions = "";
			WaterUser = "";

			PlasmaTechnology = "";
			PlasmaOptions = "";
			PlasmaUser = "";

			OxyfuelTechnology = "";
			OxyfuelOptions = "";
			OxyfuelUser = "";

			LaserTechnology = "";
			LaserOptions = "";
			LaserUser = "";
		}

		/// <summary>
		/// MemberwiseClone copies every property value. The quality list is then rebuilt so that
		/// adding or removing qualities on the copy does not change the original; the strings
		/// inside the list are shared.
		/// </summary>
		public MaterialThickness Copy()
		{
			var mat = this.MemberwiseClone() as MaterialThickness;
			mat.AvailableQualities = new System.Collections.Generic.List<string>();
			// If AvailableQualities has been set to null, this loop throws NullReferenceException.
			foreach (var a in AvailableQualities)
				mat.AvailableQualities.Add(a);
			return mat;
		}

		public List<string> AvailableQualities { get; set; }

		/// <summary>
		/// The comparison ignores case by upper-casing both sides with the invariant culture, so
		/// "fine" matches "FINE". An empty list returns false without touching q. A null q, or a
		/// null list entry, throws once the loop reaches the comparison.
		/// </summary>
		public bool HasQuality(string q)
		{
			foreach (var a in this.AvailableQualities)
			{
				if (a.ToUpperInvariant() == q.ToUpperInvariant()) return true;
			}
			return false;
		}

		/// <summary>
		/// In metric drawings the thickness is shown in centimeters with 2 decimals; otherwise it
		/// is shown in inches with 3 decimals. This needs CoreAPI.CurrentDrawing to be set when it
		/// is called.
		/// </summary>
		public override string ToString()
		{
			var isMetric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
			return Format.DistToString(CoreAPI.CurrentDrawing, Thickness, isMetric ? 2 : 3, true, false, isMetric ? UnitType.Centimeter : UnitType.Inch);
		}

		/// <summary>
		/// The sort key used by CompareTo, and the length multiplied by the taper term in AWJDynB
		/// and AWJDynD.
		/// </summary>
		public double Thickness { get; set; }

		/// <summary>
		/// LISPName attaches a starred name to a property. Properties without the attribute, such
		/// as the collar widths, costs and AWJDyn values, get no such name.
		/// </summary>
		[LISPName("*SheetFileName*")]
		public string SheetFileName { get; set; }


		[LISPName("*AvailableAWJ*")]
		public bool AvailableAWJ{ get; set; }

		[LISPName("*AvailableWater*")]
		public bool AvailableWater{ get; set; }

		[LISPName("*AvailablePlasma*")]
		public bool AvailablePlasma{ get; set; }

		[LISPName("*AvailableOxyfuel*")]
		public bool AvailableOxyfuel{ get; set; }

		[LISPName("*AvailableLaser*")]
		public bool AvailableLaser{ get; set; }

		/// <summary>
		/// GAS is the MachineType that maps to the Oxyfuel flag. A MachineType outside these five
		/// returns false.
		/// </summary>
		public bool AvailableForType(MachineType t)
		{
			if (t == MachineType.AWJ && AvailableAWJ) return true;
			if (t == MachineType.WATER && AvailableWater) return true;
			if (t == MachineType.PLASMA && AvailablePlasma) return true;
			if (t == MachineType.GAS && AvailableOxyfuel) return true;
			if (t == MachineType.LASER && AvailableLaser) return true;
			return false;
		}

		/// <summary>
		/// Sets the flag for the given type and leaves the others alone. A type outside the five
		/// changes nothing, and the return value is false in every case.
		/// </summary>
		public bool AvailableForType(MachineType t, bool available)
		{
			if (t == MachineType.AWJ) AvailableAWJ = available;
			if (t == MachineType.WATER) AvailableWater = available;
			if (t == MachineType.PLASMA) AvailablePlasma = available;
			if (t == MachineType.GAS) AvailableOxyfuel = available;
			if (t == MachineType.LASER) AvailableLaser = available;
			return false;
		}

		/// <summary>
		/// The layout has five blocks of seven. XR starts at 0, R at 7, M at 14, F at 21 and XF at
		/// 28. Within each block the order is outer, inner, inner acc, inner dec, outer acc, outer
		/// dec, step. For example, MStepFactor lands at 14 + 6 = 20.
		/// </summary>
		public double[] SaveCorners()
		{
			var ans = new double[7 * 5];

			ans[0] = XRCornerFactorOuter;
			ans[1] = XRCornerFactorInner;
			ans[2] = XRInnerCornerAccFactor;
			ans[3] = XRInnerCornerDecFactor;
			ans[4] = XROuterCornerAccFactor;
			ans[5] = XROuterCornerDecFactor;
			ans[6] = XRStepFactor;

			ans[7 + 0] = RCornerFactorOuter;
			ans[7 + 1] = RCornerFactorInner;
			ans[7 + 2] = RInnerCornerAccFactor;
			ans[7 + 3] = RInnerCornerDecFactor;
			ans[7 + 4] = ROuterCornerAccFactor;
			ans[7 + 5] = ROuterCornerDecFactor;
			ans[7 + 6] = RStepFactor;

			ans[14 + 0] = MCornerFactorOuter;
			ans[14 + 1] = MCornerFactorInner;
			ans[14 + 2] = MInnerCornerAccFactor;
			ans[14 + 3] = MInnerCornerDecFactor;
			ans[14 + 4] = MOuterCornerAccFactor;
			ans[14 + 5] = MOuterCornerDecFactor;
			ans[14 + 6] = MStepFactor;

			ans[21 + 0] = FCornerFactorOuter;
			ans[21 + 1] = FCornerFactorInner;
			ans[21 + 2] = FInnerCornerAccFactor;
			ans[21 + 3] = FInnerCornerDecFactor;
			ans[21 + 4] = FOuterCornerAccFactor;
			ans[21 + 5] = FOuterCornerDecFactor;
			ans[21 + 6] = FStepFactor;
			
			ans[28 + 0] = XFCornerFactorOuter;
			ans[28 + 1] = XFCornerFactorInner;
			ans[28 + 2] = XFInnerCornerAccFactor;
			ans[28 + 3] = XFInnerCornerDecFactor;
			ans[28 + 4] = XFOuterCornerAccFactor;
			ans[28 + 5] = XFOuterCornerDecFactor;
			ans[28 + 6] = XFStepFactor;

			return ans;
		}

		/// <summary>
		/// Reads the same 35-slot layout that SaveCorners writes; any elements past index 34 are
		/// ignored. The assignments happen one at a time, so a shorter array throws
		/// IndexOutOfRangeException partway through. A 20-element array, for instance, updates the
		/// XR and R sets and the first six M values, then throws at MStepFactor.
		/// </summary>
		public void LoadCorners(double[] res)
		{
			XRCornerFactorOuter = res[0];
			XRCornerFactorInner = res[1];
			XRInnerCornerAccFactor = res[2];
			XRInnerCornerDecFactor = res[3];
			XROuterCornerAccFactor = res[4];
			XROuterCornerDecFactor = res[5];
			XRStepFactor = res[6];

			RCornerFactorOuter = res[7 + 0];
			RCornerFactorInner = res[7 + 1];
			RInnerCornerAccFactor = res[7 + 2];
			RInnerCornerDecFactor = res[7 + 3];
			ROuterCornerAccFactor = res[7 + 4];
			ROuterCornerDecFactor = res[7 + 5];
			RStepFactor = res[7 + 6];

			MCornerFactorOuter = res[14 + 0];
			MCornerFactorInner = res[14 + 1];
			MInnerCornerAccFactor = res[14 + 2];
			MInnerCornerDecFactor = res[14 + 3];
			MOuterCornerAccFactor = res[14 + 4];
			MOuterCornerDecFactor = res[14 + 5];
			MStepFactor = res[14 + 6];

			FCornerFactorOuter = res[21 + 0];
			FCornerFactorInner = res[21 + 1];
			FInnerCornerAccFactor = res[21 + 2];
			FInnerCornerDecFactor = res[21 + 3];
			FOuterCornerAccFactor = res[21 + 4];
			FOuterCornerDecFactor = res[21 + 5];
			FStepFactor = res[21 + 6];

			XFCornerFactorOuter = res[28 + 0];
			XFCornerFactorInner = res[28 + 1];
			XFInnerCornerAccFactor = res[28 + 2];
			XFInnerCornerDecFactor = res[28 + 3];
			XFOuterCornerAccFactor = res[28 + 4];
			XFOuterCornerDecFactor = res[28 + 5];
			XFStepFactor = res[28 + 6];
		}

		/// <summary>
		/// Restores the same values the property initializers set, so a reset instance and a
		/// freshly constructed one agree on all corner factors.
		/// </summary>
		public void SetDefaultCorners()
		{
			XRCornerFactorOuter = 1.0;
			XRCornerFactorInner = 0.5;
			XRInnerCornerAccFactor = 6.0;
			XRInnerCornerDecFactor = 1.0;
			XROuterCornerAccFactor = 1.0;
			XROuterCornerDecFactor = 1.0;
			XRStepFactor = 0.1;

			RCornerFactorOuter = 1.0;
			RCornerFactorInner = 0.5;
			RInnerCornerAccFactor = 6.0;
			RInnerCornerDecFactor = 1.0;
			ROuterCornerAccFactor = 1.0;
			ROuterCornerDecFactor = 1.0;
			RStepFactor = 0.1;

			MCornerFactorOuter = 1.0;
			MCornerFactorInner = 0.5;
			MInnerCornerAccFactor = 6.0;
			MInnerCornerDecFactor = 1.0;
			MOuterCornerAccFactor = 1.0;
			MOuterCornerDecFactor = 1.0;
			MStepFactor = 0.1;

			FCornerFactorOuter = 1.0;
			FCornerFactorInner = 0.5;
			FInnerCornerAccFactor = 6.0;
			FInnerCornerDecFactor = 1.0;
			FOuterCornerAccFactor = 1.0;
			FOuterCornerDecFactor = 1.0;
			FStepFactor = 0.1;

			XFCornerFactorOuter = 1.0;
			XFCornerFactorInner = 0.5;
			XFInnerCornerAccFactor = 6.0;
			XFInnerCornerDecFactor = 1.0;
			XFOuterCornerAccFactor = 1.0;
			XFOuterCornerDecFactor = 1.0;
			XFStepFactor = 0.1;
		}
		/// <summary>
		/// Each Quality selects its own set. Any other Quality value falls back to the Medium (M)
		/// set, and the six lookups that follow use the same mapping and fallback.
		/// </summary>
		public double CornerFactorOuter(Quality q)
		{
			switch (q)
			{
				case Quality.XRough: return XRCornerFactorOuter;
				case Quality.Rough: return RCornerFactorOuter;
				case Quality.Medium: return MCornerFactorOuter;
				case Quality.Fine: return FCornerFactorOuter;
				case Quality.XFine: return XFCornerFactorOuter;
				default: return MCornerFactorOuter;
			}
		}
		public double CornerFactorInner(Quality q)
		{
			switch (q)
			{
				case Quality.XRough: return XRCornerFactorInner;
				case Quality.Rough: return RCornerFactorInner;
				case Quality.Medium: return MCornerFactorInner;
				case Quality.Fine: return FCornerFactorInner;
				case Quality.XFine: return XFCornerFactorInner;
				default: return MCornerFactorInner;
			}
		}
		public double InnerCornerAccFactor(Quality q)
		{
			switch (q)
			{
				case Quality.XRough: return XRInnerCornerAccFactor;
				case Quality.Rough: return RInnerCornerAccFactor;
				case Quality.Medium: return MInnerCornerAccFactor;
				case Quality.Fine: return FInnerCornerAccFactor;
				case Quality.XFine: return XFInnerCornerAccFactor;
				default: return MInnerCornerAccFactor;
			}
		}
		public double InnerCornerDecFactor(Quality q)
		{
			switch (q)
			{
				case Quality.XRough: return XRInnerCornerDecFactor;
				case Quality.Rough: return RInnerCornerDecFactor;
				case Quality.Medium: return MInnerCornerDecFactor;
				case Quality.Fine: return FInnerCornerDecFactor;
				case Quality.XFine: return XFInnerCornerDecFactor;
				default: return MInnerCornerDecFactor;
			}
		}
		public double OuterCornerAccFactor(Quality q)
		{
			switch (q)
			{
				case Quality.XRough: return XROuterCornerAccFactor;
				case Quality.Rough: return ROuterCornerAccFactor;
				case Quality.Medium: return MOuterCornerAccFactor;
				case Quality.Fine: return FOuterCornerAccFactor;
				case Quality.XFine: return XFOuterCornerAccFactor;
				default: return MOuterCornerAccFactor;
			}
		}
		public double OuterCornerDecFactor(Quality q)
		{
			switch (q)
			{
				case Quality.XRough: return XROuterCornerDecFactor;
				case Quality.Rough: return ROuterCornerDecFactor;
				case Quality.Medium: return MOuterCornerDecFactor;
				case Quality.Fine: return FOuterCornerDecFactor;
				case Quality.XFine: return XFOuterCornerDecFactor;
				default: return MOuterCornerDecFactor;
			}
		}
		public double StepFactor(Quality q)
		{
			switch (q)
			{
				case Quality.XRough: return XRStepFactor;
				case Quality.Rough: return RStepFactor;
				case Quality.Medium: return MStepFactor;
				case Quality.Fine: return FStepFactor;
				case Quality.XFine: return XFStepFactor;
				default: return MStepFactor;
			}
		}

		/// <summary>
		/// This is not set by the constructor, so it starts false, even though AWJAutomatic starts
		/// true. Likewise the piercing "ByMachine" flags start false while the cutting ones start
		/// true.
		/// </summary>
		[LISPName("*AWJAutomaticPiercing*")]
		public bool AWJAutomaticPiercing { get; set; }

		[LISPName("*AWJPiercingAbrasiveFlow*")]
		public double AWJPiercingAbrasiveFlow { get; set; }

		[LISPName("*AWJPiercingAbrasiveFlowByMachine*")]
		public bool AWJPiercingAbrasiveFlowByMachine { get; set; }

		[LISPName("*AWJPiercingPressure*")]
		public double AWJPiercingPressure { get; set; }

		[LISPName("*AWJPiercingPressureByMachine*")]
		public bool AWJPiercingPressureByMachine { get; set; }

		[LISPName("*AWJStationaryPiercing*")]
		public double AWJStationaryPiercing { get; set; }

		[LISPName("*AWJCircularPiercing*")]
		public double AWJCircularPiercing { get; set; }

		[LISPName("*AWJCircularPiercingDiameter*")]
		public double AWJCircularPiercingDiameter { get; set; }

		[LISPName("*AWJCircularPiercingSpeed*")]
		public double AWJCircularPiercingSpeed { get; set; }

		[LISPName("*AWJLinearPiercingDistance*")]
		public double AWJLinearPiercingDistance { get; set; }

		[LISPName("*AWJOvercutDistance*")]
		public double AWJOvercutDistance { get; set; }

		[LISPName("*AWJFixedSpeed*")]
		public double AWJFixedSpeed { get; set; }

	
		[LISPName("*AWJCuttingAbrasiveFlow*")]
		public double AWJCuttingAbrasiveFlow { get; set; }

		[LISPName("*AWJCuttingAbrasiveFlowByMachine*")]
		public bool AWJCuttingAbrasiveFlowByMachine { get; set; }

		[LISPName("*AWJCuttingPressure*")]
		public double AWJCuttingPressure { get; set; }

		[LISPName("*AWJCuttingPressureByMachine*")]
		public bool AWJCuttingPressureByMachine { get; set; }

		/// <summary>
		/// Not assigned in the constructor, so it starts at 0.
		/// </summary>
		[LISPName("*TACAdjustment*")]
		public double TACAdjustment { get; set; }

		/// <summary>
		/// The base value is the one read by GetAWJTacRough. The variants numbered 1 and 2 are
		/// stored and named for LISP like the base.
		/// </summary>
		[LISPName("*AWJTACRough*")]
		public double AWJTACRough { get; set; }

		[LISPName("*AWJTACRough1*")]
		public double AWJTACRough1 { get; set; }

		[LISPName("*AWJTACRough2*")]
		public double AWJTACRough2 { get; set; }

		/// <summary>
		/// Returns the stored AWJTACRough value, which feeds the taper term of AWJDynB.
		/// </summary>
		public double GetAWJTacRough(Machine2 mac)
		{
			return AWJTACRough;
		}

		[LISPName("*AWJTACXFINE*")]
		public double AWJTACXFine { get; set; }

		[LISPName("*AWJTACXFINE1*")]
		public double AWJTACXFine1 { get; set; }

		[LISPName("*AWJTACXFINE2*")]
		public double AWJTACXFine2 { get; set; }
		/// <summary>
		/// Returns the stored AWJTACXFine value, which feeds the taper term of AWJDynD.
		/// </summary>
		public double GetAWJTacXFine(Machine2 mac)
		{
			return AWJTACXFine;
		}

		[LISPName("*AWJAutomatic*")]
		public bool AWJAutomatic { get; set; }

		public bool AWJConverted { get; set; }

		[LISPName("*AWJFixedTAC*")]
		public bool AWJFixedTAC { get; set; }

		/// <summary>
		/// The constructor sets this explicitly to 0; AWJFixedLAGAngle below reaches 0 only as the
		/// language default.
		/// </summary>
		[LISPName("*AWJFixedTACAngle*")]
		public double AWJFixedTACAngle { get; set; }

		[LISPName("*AWJFixedLAGAngle*")]
		public double AWJFixedLAGAngle { get; set; }

		public bool VOCTACLocked { get; set; }

		/// <summary>
		/// The constructor sets AWJDynA, AWJDynA1 and AWJDynA2 to 20; GetAWJDynA reads only
		/// AWJDynA.
		/// </summary>
		public double AWJDynA{ get; set; }

		public double AWJDynA1 { get; set; }

		public double AWJDynA2 { get; set; }

		public double GetAWJDynA(Machine2 mac)
		{
			return AWJDynA;
		}

		/// <summary>
		/// Adds 2·tan(−angle)·Thickness to A, converting the rough angle from degrees to radians
		/// first. With angle −1 and Thickness 10, the result is 20 + 2·0.01746·10 ≈ 20.349. A
		/// positive angle makes B smaller than A, and an angle of 0 gives B equal to A.
		/// </summary>
		public double AWJDynB(Machine2 mac)
		{
			return GetAWJDynA(mac) + 2.0 * Math.Tan((-GetAWJTacRough(mac)) * Math.PI / 180.0) * Thickness;
		}

		public double AWJDynC{ get; set; }

		public double AWJDynC1 { get; set; }

		public double AWJDynC2 { get; set; }

		public double GetAWJDynC(Machine2 mac)
		{
			return AWJDynC;
		}

		/// <summary>
		/// Uses the same formula as AWJDynB, but with C and the XFine angle. With the defaults (C =
		/// 20, angle −1, Thickness 1) the result is about 20.035.
		/// </summary>
		public double AWJDynD(Machine2 mac)
		{
			return GetAWJDynC(mac) + 2.0 * Math.Tan((-GetAWJTacXFine(mac)) * Math.PI / 180.0) * Thickness;
		}

		/// <summary>
		/// Half the difference between A and C. With the default 20 and 20 this is 0. With A = 24
		/// and C = 20 it is 2, and it goes negative when C is larger than A.
		/// </summary>
		public double AWJDynOff(Machine2 mac)
		{
			return (GetAWJDynA(mac) - GetAWJDynC(mac)) / 2.0;
		}

		/// <summary>
		/// Indices 0 to 4 run in parallel across the High, Low, Steps, AccDist, DecDist, HighFac
		/// and LowFac groups. High and Low are never assigned by the constructor and start at 0,
		/// while the factors start at 1.0.
		/// </summary>
		public double AWJHigh0 { get; set; }

		public double AWJHigh1 { get; set; }

		public double AWJHigh2 { get; set; }

		public double AWJHigh3 { get; set; }

		public double AWJHigh4 { get; set; }

		public double AWJLow0 { get; set; }

		public double AWJLow1 { get; set; }

		public double AWJLow2 { get; set; }

		public double AWJLow3 { get; set; }

		public double AWJLow4 { get; set; }

		/// <summary>
		/// The step counts are integers, unlike the other indexed groups, and default to 6.
		/// </summary>
		public int AWJSteps0 { get; set; }

		public int AWJSteps1 { get; set; }

		public int AWJSteps2 { get; set; }

		public int AWJSteps3 { get; set; }

		public int AWJSteps4 { get; set; }

		public double AWJAccDist0 { get; set; }

		public double AWJAccDist1 { get; set; }

		public double AWJAccDist2 { get; set; }

		public double AWJAccDist3 { get; set; }

		public double AWJAccDist4 { get; set; }

		public double AWJDecDist0 { get; set; }

		public double AWJDecDist1 { get; set; }

		public double AWJDecDist2 { get; set; }

		public double AWJDecDist3 { get; set; }

		public double AWJDecDist4 { get; set; }

		public double AWJHighFac0 { get; set; }

		public double AWJHighFac1 { get; set; }

		public double AWJHighFac2 { get; set; }

		public double AWJHighFac3 { get; set; }

		public double AWJHighFac4 { get; set; }

		public double AWJLowFac0 { get; set; }

		public double AWJLowFac1 { get; set; }

		public double AWJLowFac2 { get; set; }

		public double AWJLowFac3 { get; set; }

		public double AWJLowFac4 { get; set; }

		[LISPName("*ArcFac*")]
		public double ArcFac { get; set; }

		[LISPName("*FlatZoneRadius*")]
		public double FlatZoneRadius { get; set; }

		public double AWJCollarWidth { get; set; }

		public double AWJPartDistance { get; set; }

		/// <summary>
		/// The lead-length limits of every process are left at 0 by the constructor.
		/// </summary>
		public double AWJMaxLeadLength{ get; set; }

		public double AWJMinLeadLength{ get; set; }

		public string AWJTechnology{ get; set; }

		public string AWJOptions{ get; set; }

		public string AWJUser{ get; set; }

		/// <summary>
		/// WaterAccDist, WaterDecDist and WaterSteps are not initialized and start at 0, and
		/// WaterSlowDownInCorners starts false. This holds even though WaterHighSpeed and
		/// WaterLowSpeed are given defaults.
		/// </summary>
		[LISPName("*WaterPiercingTime*")]
		public double WaterPiercingTime { get; set; }

		[LISPName("*WaterPiercingDiameter*")]
		public double WaterPiercingDiameter { get; set; }

		[LISPName("*WaterPiercingOvercutDistance*")]
		public double WaterPiercingOvercutDistance { get; set; }

		[LISPName("*WaterCuttingSpeed*")]
		public double WaterCuttingSpeed { get; set; }

		[LISPName("*WaterSlowDownInCorners*")]
		public bool WaterSlowDownInCorners { get; set; }

		[LISPName("*WaterHighSpeed*")]
		public double WaterHighSpeed { get; set; }

		[LISPName("*WaterLowSpeed*")]
		public double WaterLowSpeed { get; set; }

		[LISPName("*WaterAccDist*")]
		public double WaterAccDist { get; set; }

		[LISPName("*WaterDecDist*")]
		public double WaterDecDist { get; set; }

		[LISPName("*WaterSteps*")]
		public int WaterSteps { get; set; }

		public double WaterCollarWidth { get; set; }

		public double WaterPartDistance { get; set; }

		public string WaterTechnology{ get; set; }

		public string WaterOptions{ get; set; }

		public string WaterUser{ get; set; }

		public double WaterCuttingCost { get; set; }

		public double WaterPiercingCost { get; set; }

		public double WaterMaxLeadLength{ get; set; }

		public double WaterMinLeadLength{ get; set; }

		/// <summary>
		/// PlasmaAmpere, PlasmaMaxToolDiameter, PlasmaTAC, PlasmaLoopRadius, PlasmaAccDist,
		/// PlasmaDecDist and PlasmaSteps all start at 0, because the constructor does not assign
		/// them.
		/// </summary>
		[LISPName("*PlasmaAmpere*")]
		public double PlasmaAmpere { get; set; }

		[LISPName("*PlasmaMaxToolDiameter*")]
		public double PlasmaMaxToolDiameter { get; set; }

		[LISPName("*PlasmaSlowDownInCorners*")]
		public bool PlasmaSlowDownInCorners { get; set; }

		/// <summary>
		/// Stored as an integer with a default of 50, like OxyfuelSpeedReduction.
		/// </summary>
		[LISPName("*PlasmaSpeedReduction*")]
		public int PlasmaSpeedReduction { get; set; }

		[LISPName("*PlasmaAccDist*")]
		public double PlasmaAccDist { get; set; }

		[LISPName("*PlasmaDecDist*")]
		public double PlasmaDecDist { get; set; }

		[LISPName("*PlasmaSteps*")]
		public int PlasmaSteps { get; set; }

		[LISPName("*PlasmaLowRadius*")]
		public double PlasmaLowRadius { get; set; }

		[LISPName("*PlasmaHighRadius*")]
		public double PlasmaHighRadius { get; set; }

		[LISPName("*PlasmaPiercingDiameter*")]
		public double PlasmaPiercingDiameter { get; set; }

		[LISPName("*PlasmaTAC*")]
		public double PlasmaTAC { get; set; }

		[LISPName("*PlasmaLoopRadius*")]
		public double PlasmaLoopRadius { get; set; }

		[LISPName("*PlasmaPiercingTime*")]
		public double PlasmaPiercingTime { get; set; }

		[LISPName("*PlasmaLeadinSpeed*")]
		public double PlasmaLeadinSpeed { get; set; }

		[LISPName("*PlasmaCuttingSpeed*")]
		public double PlasmaCuttingSpeed { get; set; }

		public double PlasmaCuttingCost { get; set; }

		public double PlasmaPiercingCost { get; set; }

		public string PlasmaTechnology{ get; set; }

		public string PlasmaOptions{ get; set; }

		public string PlasmaUser{ get; set; }

		public double PlasmaCollarWidth { get; set; }

		public double PlasmaPartDistance { get; set; }

		public double PlasmaMaxLeadLength{ get; set; }

		public double PlasmaMinLeadLength{ get; set; }

		[LISPName("*OxyfuelPiercingTime*")]
		public double OxyfuelPiercingTime { get; set; }

		[LISPName("*OxyfuelPiercingDiameter*")]
		public double OxyfuelPiercingDiameter { get; set; }

		[LISPName("*OxyfuelLeadinSpeed*")]
		public double OxyfuelLeadinSpeed { get; set; }

		[LISPName("*OxyfuelCuttingSpeed*")]
		public double OxyfuelCuttingSpeed { get; set; }

		/// <summary>
		/// Starts false. OxyfuelLargeArea and OxyfuelSmallArea default to 10 and 3.
		/// </summary>
		[LISPName("*OxyfuelReduceSpeedOnSmallInternals*")]
		public bool OxyfuelReduceSpeedOnSmallInternals { get; set; }

		[LISPName("*OxyfuelLargeArea*")]
		public double OxyfuelLargeArea { get; set; }

		[LISPName("*OxyfuelSmallArea*")]
		public double OxyfuelSmallArea { get; set; }

		[LISPName("*OxyfuelSpeedReduction*")]
		public int OxyfuelSpeedReduction { get; set; }

		public double OxyfuelCollarWidth { get; set; }

		public double OxyfuelPartDistance { get; set; }

		public double OxyfuelCuttingCost { get; set; }

		public double OxyfuelPiercingCost { get; set; }

		public string OxyfuelTechnology{ get; set; }

		public string OxyfuelOptions{ get; set; }

		public string OxyfuelUser{ get; set; }

		public double OxyfuelMaxLeadLength{ get; set; }

		public double OxyfuelMinLeadLength{ get; set; }

		[LISPName("*LaserPiercingTime*")]
		public double LaserPiercingTime { get; set; }

		[LISPName("*LaserPiercingDiameter*")]
		public double LaserPiercingDiameter { get; set; }

		[LISPName("*LaserLinearPiercingDistance*")]
		public double LaserLinearPiercingDistance { get; set; }

		[LISPName("*LaserLeadinSpeed*")]
		public double LaserLeadinSpeed { get; set; }

		/// <summary>
		/// Five speed tiers whose defaults fall in order: 2000, 1500, 1000, 800 and 500.
		/// </summary>
		[LISPName("*LaserCuttingSpeedXFast*")]
		public double LaserCuttingSpeedXFast { get; set; }

		[LISPName("*LaserCuttingSpeedFast*")]
		public double LaserCuttingSpeedFast { get; set; }

		[LISPName("*LaserCuttingSpeedMedium*")]
		public double LaserCuttingSpeedMedium { get; set; }

		[LISPName("*LaserCuttingSpeedSlow*")]
		public double LaserCuttingSpeedSlow { get; set; }

		[LISPName("*LaserCuttingSpeedXSlow*")]
		public double LaserCuttingSpeedXSlow { get; set; }

		public double LaserCollarWidth { get; set; }

		public double LaserPartDistance { get; set; }

		public double LaserCuttingCost { get; set; }

		public double LaserPiercingCost { get; set; }

		public string LaserTechnology{ get; set; }

		public string LaserOptions{ get; set; }

		public string LaserUser{ get; set; }

		public double LaserMaxLeadLength{ get; set; }

		public double LaserMinLeadLength{ get; set; }

		/// <summary>
		/// Sorts in ascending order of Thickness; for example, 1.0 compared with 2.5 returns a
		/// negative value. A null argument, or one that is not a MaterialThickness, becomes null
		/// through the cast and throws NullReferenceException. Double comparison treats NaN as
		/// smaller than every number.
		/// </summary>
		public int CompareTo(object obj)
		{
			return Thickness.CompareTo((obj as MaterialThickness).Thickness);
		}
	}
}
#pragma warning restore 1591
