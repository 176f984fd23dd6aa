/*
 * Sets up second-based editors, layout-tab selectors and form properties, then resumes layouts.
 */
namespace Cam2d2
{
	partial class MachineForm2
	{
		/// <summary>
		/// Most editors span 0 to 99 seconds; four allow down to -99.
		/// </summary>
		private void InitializeComponentPart5()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Cam2d2.MachineForm2));
			//
			// AWJDelayAfterCutting
			//
			this.AWJDelayAfterCutting.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			this.AWJDelayAfterCutting.EditValue = 0d;
			this.AWJDelayAfterCutting.FixedDecimals = true;
			resources.ApplyResources(this.AWJDelayAfterCutting, "AWJDelayAfterCutting");
			this.AWJDelayAfterCutting.MaxValue = ((double)(99));
			this.AWJDelayAfterCutting.MaxValueEnabled = true;
			this.AWJDelayAfterCutting.MinValue = ((double)(0));
			this.AWJDelayAfterCutting.MinValueEnabled = true;
			this.AWJDelayAfterCutting.Name = "AWJDelayAfterCutting";
			this.AWJDelayAfterCutting.SuffixMode = true;
			this.AWJDelayAfterCutting.TextBackColor = System.Drawing.SystemColors.Window;
			this.AWJDelayAfterCutting.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.AWJDelayAfterCutting.USDecimalPlaces = 2;
			this.AWJDelayAfterCutting.USEditUnit = DALVEREX.DORROTRA.UnitType.Second;
			//
			// label60
			//
			resources.ApplyResources(this.label60, "label60");
			this.label60.Name = "label60";
			//
			// label72
			//
			resources.ApplyResources(this.label72, "label72");
			this.label72.Name = "label72";
			//
			// FlyingAbrasive
			//
			resources.ApplyResources(this.FlyingAbrasive, "FlyingAbrasive");
			this.FlyingAbrasive.Name = "FlyingAbrasive";
			this.FlyingAbrasive.UseVisualStyleBackColor = true;
			//
			// label130
			//
			resources.ApplyResources(this.label130, "label130");
			this.label130.Name = "label130";
			//
			// label107
			//
			resources.ApplyResources(this.label107, "label107");
			this.label107.Name = "label107";
			//
			// AWJSensoringTime
			//
			this.AWJSensoringTime.DecimalPlaces = 2;
			this.AWJSensoringTime.DefaultColor = System.Drawing.Color.Blue;
			this.AWJSensoringTime.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			this.AWJSensoringTime.EditValue = 0d;
			this.AWJSensoringTime.FixedDecimals = true;
			resources.ApplyResources(this.AWJSensoringTime, "AWJSensoringTime");
			this.AWJSensoringTime.MaxValue = ((double)(99));
			this.AWJSensoringTime.MaxValueEnabled = true;
			this.AWJSensoringTime.MinValue = ((double)(-99));
			this.AWJSensoringTime.MinValueEnabled = true;
			this.AWJSensoringTime.Name = "AWJSensoringTime";
			this.AWJSensoringTime.SuffixMode = true;
			this.AWJSensoringTime.TextBackColor = System.Drawing.SystemColors.Window;
			this.AWJSensoringTime.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.AWJSensoringTime.USDecimalPlaces = 2;
			this.AWJSensoringTime.USEditUnit = DALVEREX.DORROTRA.UnitType.Second;
			//
			// VacuumDelay
			//
			this.VacuumDelay.DecimalPlaces = 2;
			this.VacuumDelay.DefaultColor = System.Drawing.Color.Blue;
			this.VacuumDelay.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			this.VacuumDelay.EditValue = 0d;
			this.VacuumDelay.FixedDecimals = true;
			resources.ApplyResources(this.VacuumDelay, "VacuumDelay");
			this.VacuumDelay.MaxValue = ((double)(99));
			this.VacuumDelay.MaxValueEnabled = true;
			this.VacuumDelay.MinValue = ((double)(0));
			this.VacuumDelay.MinValueEnabled = true;
			this.VacuumDelay.Name = "VacuumDelay";
			this.VacuumDelay.SuffixMode = true;
			this.VacuumDelay.TextBackColor = System.Drawing.SystemColors.Window;
			this.VacuumDelay.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.VacuumDelay.USDecimalPlaces = 2;
			this.VacuumDelay.USEditUnit = DALVEREX.DORROTRA.UnitType.Second;
			//
			// VacuumAssist
			//
			resources.ApplyResources(this.VacuumAssist, "VacuumAssist");
			this.VacuumAssist.Name = "VacuumAssist";
			this.VacuumAssist.UseVisualStyleBackColor = true;
			//
			// label15
			//
			resources.ApplyResources(this.label15, "label15");
			this.label15.Name = "label15";
			//
			// AWJPressureDown
			//
			this.AWJPressureDown.DecimalPlaces = 2;
			this.AWJPressureDown.DefaultColor = System.Drawing.Color.Blue;
			this.AWJPressureDown.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			this.AWJPressureDown.EditValue = 0d;
			this.AWJPressureDown.FixedDecimals = true;
			resources.ApplyResources(this.AWJPressureDown, "AWJPressureDown");
			this.AWJPressureDown.MaxValue = ((double)(99));
			this.AWJPressureDown.MaxValueEnabled = true;
			this.AWJPressureDown.MinValue = ((double)(0));
			this.AWJPressureDown.MinValueEnabled = true;
			this.AWJPressureDown.Name = "AWJPressureDown";
			this.AWJPressureDown.SuffixMode = true;
			this.AWJPressureDown.TextBackColor = System.Drawing.SystemColors.Window;
			this.AWJPressureDown.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.AWJPressureDown.USDecimalPlaces = 2;
			this.AWJPressureDown.USEditUnit = DALVEREX.DORROTRA.UnitType.Second;
			//
			// label73
			//
			resources.ApplyResources(this.label73, "label73");
			this.label73.Name = "label73";
			//
			// label69
			//
			resources.ApplyResources(this.label69, "label69");
			this.label69.Name = "label69";
			//
			// AWJPressureUp
			//
			this.AWJPressureUp.DecimalPlaces = 2;
			this.AWJPressureUp.DefaultColor = System.Drawing.Color.Blue;
			this.AWJPressureUp.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			this.AWJPressureUp.EditValue = 0d;
			this.AWJPressureUp.FixedDecimals = true;
			resources.ApplyResources(this.AWJPressureUp, "AWJPressureUp");
			this.AWJPressureUp.MaxValue = ((double)(99));
			this.AWJPressureUp.MaxValueEnabled = true;
			this.AWJPressureUp.MinValue = ((double)(0));
			this.AWJPressureUp.MinValueEnabled = true;
			this.AWJPressureUp.Name = "AWJPressureUp";
			this.AWJPressureUp.SuffixMode = true;
			this.AWJPressureUp.TextBackColor = System.Drawing.SystemColors.Window;
			this.AWJPressureUp.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.AWJPressureUp.USDecimalPlaces = 2;
			this.AWJPressureUp.USEditUnit = DALVEREX.DORROTRA.UnitType.Second;
			//
			// label57
			//
			resources.ApplyResources(this.label57, "label57");
			this.label57.Name = "label57";
			//
			// AWJExtraDelay
			//
			this.AWJExtraDelay.DecimalPlaces = 2;
			this.AWJExtraDelay.DefaultColor = System.Drawing.Color.Blue;
			this.AWJExtraDelay.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			this.AWJExtraDelay.EditValue = 0d;
			this.AWJExtraDelay.FixedDecimals = true;
			resources.ApplyResources(this.AWJExtraDelay, "AWJExtraDelay");
			this.AWJExtraDelay.MaxValue = ((double)(99));
			this.AWJExtraDelay.MaxValueEnabled = true;
			this.AWJExtraDelay.MinValue = ((double)(-99));
			this.AWJExtraDelay.MinValueEnabled = true;
			this.AWJExtraDelay.Name = "AWJExtraDelay";
			this.AWJExtraDelay.SuffixMode = true;
			this.AWJExtraDelay.TextBackColor = System.Drawing.SystemColors.Window;
			this.AWJExtraDelay.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.AWJExtraDelay.USDecimalPlaces = 2;
			this.AWJExtraDelay.USEditUnit = DALVEREX.DORROTRA.UnitType.Second;
			//
			// tabPage16
			//
			resources.ApplyResources(this.tabPage16, "tabPage16");
			this.tabPage16.Controls.Add(this.label59);
			this.tabPage16.Controls.Add(this.label70);
			this.tabPage16.Controls.Add(this.AWJSensoringTime_1);
			this.tabPage16.Controls.Add(this.VacuumDelay_1);
			this.tabPage16.Controls.Add(this.VacuumAssist_1);
			this.tabPage16.Controls.Add(this.label71);
			this.tabPage16.Controls.Add(this.AWJMarkingStartDelay);
			this.tabPage16.Controls.Add(this.label99);
			this.tabPage16.Controls.Add(this.label152);
			this.tabPage16.Controls.Add(this.AWJMarkingAbrasiveOff);
			this.tabPage16.Controls.Add(this.label153);
			this.tabPage16.Controls.Add(this.AWJMarkingAbrasiveOn);
			this.tabPage16.Controls.Add(this.label154);
			this.tabPage16.Controls.Add(this.AWJPressureDown_1);
			this.tabPage16.Controls.Add(this.label155);
			this.tabPage16.Controls.Add(this.label156);
			this.tabPage16.Controls.Add(this.AWJDelayAfterPiercing);
			this.tabPage16.Controls.Add(this.label157);
			this.tabPage16.Controls.Add(this.label158);
			this.tabPage16.Controls.Add(this.label159);
			this.tabPage16.Controls.Add(this.AWJPressureUp_1);
			this.tabPage16.Controls.Add(this.label160);
			this.tabPage16.Controls.Add(this.AWJDelayAfterCutting_1);
			this.tabPage16.Controls.Add(this.label161);
			this.tabPage16.Controls.Add(this.label162);
			this.tabPage16.Controls.Add(this.AWJExtraDelay_1);
			this.tabPage16.Controls.Add(this.AWJDelayAbrasiveWaterOff_1);
			this.tabPage16.Controls.Add(this.label163);
			this.tabPage16.Controls.Add(this.AWJDelayAbrasiveWaterOn_1);
			this.tabPage16.Controls.Add(this.label164);
			this.tabPage16.Controls.Add(this.AWJDelayWaterAbrasiveOff);
			this.tabPage16.Controls.Add(this.label165);
			this.tabPage16.Controls.Add(this.AWJDelayWaterAbrasiveOn);
			this.tabPage16.Name = "tabPage16";
			this.tabPage16.UseVisualStyleBackColor = true;
			//
			// label59
			//
			resources.ApplyResources(this.label59, "label59");
			this.label59.Name = "label59";
			//
			// label70
			//
			resources.ApplyResources(this.label70, "label70");
			this.label70.Name = "label70";
			//
			// AWJSensoringTime_1
			//
			this.AWJSensoringTime_1.DecimalPlaces = 2;
			this.AWJSensoringTime_1.DefaultColor = System.Drawing.Color.Blue;
			this.AWJSensoringTime_1.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			this.AWJSensoringTime_1.EditValue = 0d;
			this.AWJSensoringTime_1.FixedDecimals = true;
			resources.ApplyResources(this.AWJSensoringTime_1, "AWJSensoringTime_1");
			this.AWJSensoringTime_1.MaxValue = ((double)(99));
			this.AWJSensoringTime_1.MaxValueEnabled = true;
			this.AWJSensoringTime_1.MinValue = ((double)(-99));
			this.AWJSensoringTime_1.MinValueEnabled = true;
			this.AWJSensoringTime_1.Name = "AWJSensoringTime_1";
			this.AWJSensoringTime_1.SuffixMode = true;
			this.AWJSensoringTime_1.TextBackColor = System.Drawing.SystemColors.Window;
			this.AWJSensoringTime_1.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.AWJSensoringTime_1.USDecimalPlaces = 2;
			this.AWJSensoringTime_1.USEditUnit = DALVEREX.DORROTRA.UnitType.Second;
			//
			// VacuumDelay_1
			//
			this.VacuumDelay_1.DecimalPlaces = 2;
			this.VacuumDelay_1.DefaultColor = System.Drawing.Color.Blue;
			this.VacuumDelay_1.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			this.VacuumDelay_1.EditValue = 0d;
			this.VacuumDelay_1.FixedDecimals = true;
			resources.ApplyResources(this.VacuumDelay_1, "VacuumDelay_1");
			this.VacuumDelay_1.MaxValue = ((double)(99));
			this.VacuumDelay_1.MaxValueEnabled = true;
			this.VacuumDelay_1.MinValue = ((double)(0));
			this.VacuumDelay_1.MinValueEnabled = true;
			this.VacuumDelay_1.Name = "VacuumDelay_1";
			this.VacuumDelay_1.SuffixMode = true;
			this.VacuumDelay_1.TextBackColor = System.Drawing.SystemColors.Window;
			this.VacuumDelay_1.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.VacuumDelay_1.USDecimalPlaces = 2;
			this.VacuumDelay_1.USEditUnit = DALVEREX.DORROTRA.UnitType.Second;
			//
			// VacuumAssist_1
			//
			resources.ApplyResources(this.VacuumAssist_1, "VacuumAssist_1");
			this.VacuumAssist_1.Name = "VacuumAssist_1";
			this.VacuumAssist_1.UseVisualStyleBackColor = true;
			//
			// label71
			//
			resources.ApplyResources(this.label71, "label71");
			this.label71.Name = "label71";
			//
			// AWJMarkingStartDelay
			//
			this.AWJMarkingStartDelay.DecimalPlaces = 2;
			this.AWJMarkingStartDelay.DefaultColor = System.Drawing.Color.Blue;
			this.AWJMarkingStartDelay.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			this.AWJMarkingStartDelay.EditValue = 0d;
			this.AWJMarkingStartDelay.FixedDecimals = true;
			resources.ApplyResources(this.AWJMarkingStartDelay, "AWJMarkingStartDelay");
			this.AWJMarkingStartDelay.MaxValue = ((double)(99));
			this.AWJMarkingStartDelay.MaxValueEnabled = true;
			this.AWJMarkingStartDelay.MinValue = ((double)(0));
			this.AWJMarkingStartDelay.MinValueEnabled = true;
			this.AWJMarkingStartDelay.Name = "AWJMarkingStartDelay";
			this.AWJMarkingStartDelay.SuffixMode = true;
			this.AWJMarkingStartDelay.TextBackColor = System.Drawing.SystemColors.Window;
			this.AWJMarkingStartDelay.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.AWJMarkingStartDelay.USDecimalPlaces = 2;
			this.AWJMarkingStartDelay.USEditUnit = DALVEREX.DORROTRA.UnitType.Second;
			//
			// label99
			//
			resources.ApplyResources(this.label99, "label99");
			this.label99.Name = "label99";
			//
			// label152
			//
			resources.ApplyResources(this.label152, "label152");
			this.label152.Name = "label152";
			//
			// AWJMarkingAbrasiveOff
			//
			this.AWJMarkingAbrasiveOff.DecimalPlaces = 2;
			this.AWJMarkingAbrasiveOff.DefaultColor = System.Drawing.Color.Blue;
			this.AWJMarkingAbrasiveOff.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			this.AWJMarkingAbrasiveOff.EditValue = 0d;
			this.AWJMarkingAbrasiveOff.FixedDecimals = true;
			resources.ApplyResources(this.AWJMarkingAbrasiveOff, "AWJMarkingAbrasiveOff");
			this.AWJMarkingAbrasiveOff.MaxValue = ((double)(99));
			this.AWJMarkingAbrasiveOff.MaxValueEnabled = true;
			this.AWJMarkingAbrasiveOff.MinValue = ((double)(0));
			this.AWJMarkingAbrasiveOff.MinValueEnabled = true;
			this.AWJMarkingAbrasiveOff.Name = "AWJMarkingAbrasiveOff";
			this.AWJMarkingAbrasiveOff.SuffixMode = true;
			this.AWJMarkingAbrasiveOff.TextBackColor = System.Drawing.SystemColors.Window;
			this.AWJMarkingAbrasiveOff.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.AWJMarkingAbrasiveOff.USDecimalPlaces = 2;
			this.AWJMarkingAbrasiveOff.USEditUnit = DALVEREX.DORROTRA.UnitType.Second;
			//
			// label153
			//
			resources.ApplyResources(this.label153, "label153");
			this.label153.Name = "label153";
			//
			// AWJMarkingAbrasiveOn
			//
			this.AWJMarkingAbrasiveOn.DecimalPlaces = 2;
			this.AWJMarkingAbrasiveOn.DefaultColor = System.Drawing.Color.Blue;
			this.AWJMarkingAbrasiveOn.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			this.AWJMarkingAbrasiveOn.EditValue = 0d;
			this.AWJMarkingAbrasiveOn.FixedDecimals = true;
			resources.ApplyResources(this.AWJMarkingAbrasiveOn, "AWJMarkingAbrasiveOn");
			this.AWJMarkingAbrasiveOn.MaxValue = ((double)(99));
			this.AWJMarkingAbrasiveOn.MaxValueEnabled = true;
			this.AWJMarkingAbrasiveOn.MinValue = ((double)(0));
			this.AWJMarkingAbrasiveOn.MinValueEnabled = true;
			this.AWJMarkingAbrasiveOn.Name = "AWJMarkingAbrasiveOn";
			this.AWJMarkingAbrasiveOn.SuffixMode = true;
			this.AWJMarkingAbrasiveOn.TextBackColor = System.Drawing.SystemColors.Window;
			this.AWJMarkingAbrasiveOn.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.AWJMarkingAbrasiveOn.USDecimalPlaces = 2;
			this.AWJMarkingAbrasiveOn.USEditUnit = DALVEREX.DORROTRA.UnitType.Second;
			//
			// label154
			//
			resources.ApplyResources(this.label154, "label154");
			this.label154.Name = "label154";
			//
			// AWJPressureDown_1
			//
			this.AWJPressureDown_1.DecimalPlaces = 2;
			this.AWJPressureDown_1.DefaultColor = System.Drawing.Color.Blue;
			this.AWJPressureDown_1.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			this.AWJPressureDown_1.EditValue = 0d;
			this.AWJPressureDown_1.FixedDecimals = true;
			resources.ApplyResources(this.AWJPressureDown_1, "AWJPressureDown_1");
			this.AWJPressureDown_1.MaxValue = ((double)(99));
			this.AWJPressureDown_1.MaxValueEnabled = true;
			this.AWJPressureDown_1.MinValue = ((double)(0));
			this.AWJPressureDown_1.MinValueEnabled = true;
			this.AWJPressureDown_1.Name = "AWJPressureDown_1";
			this.AWJPressureDown_1.SuffixMode = true;
			this.AWJPressureDown_1.TextBackColor = System.Drawing.SystemColors.Window;
			this.AWJPressureDown_1.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.AWJPressureDown_1.USDecimalPlaces = 2;
			this.AWJPressureDown_1.USEditUnit = DALVEREX.DORROTRA.UnitType.Second;
			//
			// label155
			//
			resources.ApplyResources(this.label155, "label155");
			this.label155.Name = "label155";
			//
			// label156
			//
			resources.ApplyResources(this.label156, "label156");
			this.label156.Name = "label156";
			//
			// AWJDelayAfterPiercing
			//
			this.AWJDelayAfterPiercing.DecimalPlaces = 2;
			this.AWJDelayAfterPiercing.DefaultColor = System.Drawing.Color.Blue;
			this.AWJDelayAfterPiercing.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			this.AWJDelayAfterPiercing.EditValue = 0d;
			this.AWJDelayAfterPiercing.FixedDecimals = true;
			resources.ApplyResources(this.AWJDelayAfterPiercing, "AWJDelayAfterPiercing");
			this.AWJDelayAfterPiercing.MaxValue = ((double)(99));
			this.AWJDelayAfterPiercing.MaxValueEnabled = true;
			this.AWJDelayAfterPiercing.MinValue = ((double)(0));
			this.AWJDelayAfterPiercing.MinValueEnabled = true;
			this.AWJDelayAfterPiercing.Name = "AWJDelayAfterPiercing";
			this.AWJDelayAfterPiercing.SuffixMode = true;
			this.AWJDelayAfterPiercing.TextBackColor = System.Drawing.SystemColors.Window;
			this.AWJDelayAfterPiercing.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.AWJDelayAfterPiercing.USDecimalPlaces = 2;
			this.AWJDelayAfterPiercing.USEditUnit = DALVEREX.DORROTRA.UnitType.Second;
			//
			// label157
			//
			resources.ApplyResources(this.label157, "label157");
			this.label157.Name = "label157";
			//
			// label158
			//
			resources.ApplyResources(this.label158, "label158");
			this.label158.Name = "label158";
			//
			// label159
			//
			resources.ApplyResources(this.label159, "label159");
			this.label159.Name = "label159";
			//
			// AWJPressureUp_1
			//
			this.AWJPressureUp_1.DecimalPlaces = 2;
			this.AWJPressureUp_1.DefaultColor = System.Drawing.Color.Blue;
			this.AWJPressureUp_1.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			this.AWJPressureUp_1.EditValue = 0d;
			this.AWJPressureUp_1.FixedDecimals = true;
			resources.ApplyResources(this.AWJPressureUp_1, "AWJPressureUp_1");
			this.AWJPressureUp_1.MaxValue = ((double)(99));
			this.AWJPressureUp_1.MaxValueEnabled = true;
			this.AWJPressureUp_1.MinValue = ((double)(0));
			this.AWJPressureUp_1.MinValueEnabled = true;
			this.AWJPressureUp_1.Name = "AWJPressureUp_1";
			this.AWJPressureUp_1.SuffixMode = true;
			this.AWJPressureUp_1.TextBackColor = System.Drawing.SystemColors.Window;
			this.AWJPressureUp_1.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.AWJPressureUp_1.USDecimalPlaces = 2;
			this.AWJPressureUp_1.USEditUnit = DALVEREX.DORROTRA.UnitType.Second;
			//
			// label160
			//
			resources.ApplyResources(this.label160, "label160");
			this.label160.Name = "label160";
			//
			// AWJDelayAfterCutting_1
			//
			this.AWJDelayAfterCutting_1.DecimalPlaces = 2;
			this.AWJDelayAfterCutting_1.DefaultColor = System.Drawing.Color.Blue;
			this.AWJDelayAfterCutting_1.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			this.AWJDelayAfterCutting_1.EditValue = 0d;
			this.AWJDelayAfterCutting_1.FixedDecimals = true;
			resources.ApplyResources(this.AWJDelayAfterCutting_1, "AWJDelayAfterCutting_1");
			this.AWJDelayAfterCutting_1.MaxValue = ((double)(99));
			this.AWJDelayAfterCutting_1.MaxValueEnabled = true;
			this.AWJDelayAfterCutting_1.MinValue = ((double)(0));
			this.AWJDelayAfterCutting_1.MinValueEnabled = true;
			this.AWJDelayAfterCutting_1.Name = "AWJDelayAfterCutting_1";
			this.AWJDelayAfterCutting_1.SuffixMode = true;
			this.AWJDelayAfterCutting_1.TextBackColor = System.Drawing.SystemColors.Window;
			this.AWJDelayAfterCutting_1.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.AWJDelayAfterCutting_1.USDecimalPlaces = 2;
			this.AWJDelayAfterCutting_1.USEditUnit = DALVEREX.DORROTRA.UnitType.Second;
			//
			// label161
			//
			resources.ApplyResources(this.label161, "label161");
			this.label161.Name = "label161";
			//
			// label162
			//
			resources.ApplyResources(this.label162, "label162");
			this.label162.Name = "label162";
			//
			// AWJExtraDelay_1
			//
			this.AWJExtraDelay_1.DecimalPlaces = 2;
			this.AWJExtraDelay_1.DefaultColor = System.Drawing.Color.Blue;
			this.AWJExtraDelay_1.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			this.AWJExtraDelay_1.EditValue = 0d;
			this.AWJExtraDelay_1.FixedDecimals = true;
			resources.ApplyResources(this.AWJExtraDelay_1, "AWJExtraDelay_1");
			this.AWJExtraDelay_1.MaxValue = ((double)(99));
			this.AWJExtraDelay_1.MaxValueEnabled = true;
			this.AWJExtraDelay_1.MinValue = ((double)(-99));
			this.AWJExtraDelay_1.MinValueEnabled = true;
			this.AWJExtraDelay_1.Name = "AWJExtraDelay_1";
			this.AWJExtraDelay_1.SuffixMode = true;
			this.AWJExtraDelay_1.TextBackColor = System.Drawing.SystemColors.Window;
			this.AWJExtraDelay_1.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.AWJExtraDelay_1.USDecimalPlaces = 2;
			this.AWJExtraDelay_1.USEditUnit = DALVEREX.DORROTRA.UnitType.Second;
			//
			// AWJDelayAbrasiveWaterOff_1
			//
			this.AWJDelayAbrasiveWaterOff_1.DecimalPlaces = 2;
			this.AWJDelayAbrasiveWaterOff_1.DefaultColor = System.Drawing.Color.Blue;
			this.AWJDelayAbrasiveWaterOff_1.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			this.AWJDelayAbrasiveWaterOff_1.EditValue = 0d;
			this.AWJDelayAbrasiveWaterOff_1.FixedDecimals = true;
			resources.ApplyResources(this.AWJDelayAbrasiveWaterOff_1, "AWJDelayAbrasiveWaterOff_1");
			this.AWJDelayAbrasiveWaterOff_1.MaxValue = ((double)(99));
			this.AWJDelayAbrasiveWaterOff_1.MaxValueEnabled = true;
			this.AWJDelayAbrasiveWaterOff_1.MinValue = ((double)(0));
			this.AWJDelayAbrasiveWaterOff_1.MinValueEnabled = true;
			this.AWJDelayAbrasiveWaterOff_1.Name = "AWJDelayAbrasiveWaterOff_1";
			this.AWJDelayAbrasiveWaterOff_1.SuffixMode = true;
			this.AWJDelayAbrasiveWaterOff_1.TextBackColor = System.Drawing.SystemColors.Window;
			this.AWJDelayAbrasiveWaterOff_1.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.AWJDelayAbrasiveWaterOff_1.USDecimalPlaces = 2;
			this.AWJDelayAbrasiveWaterOff_1.USEditUnit = DALVEREX.DORROTRA.UnitType.Second;
			//
			// label163
			//
			resources.ApplyResources(this.label163, "label163");
			this.label163.Name = "label163";
			//
			// AWJDelayAbrasiveWaterOn_1
			//
			this.AWJDelayAbrasiveWaterOn_1.DecimalPlaces = 2;
			this.AWJDelayAbrasiveWaterOn_1.DefaultColor = System.Drawing.Color.Blue;
			this.AWJDelayAbrasiveWaterOn_1.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			this.AWJDelayAbrasiveWaterOn_1.EditValue = 0d;
			this.AWJDelayAbrasiveWaterOn_1.FixedDecimals = true;
			resources.ApplyResources(this.AWJDelayAbrasiveWaterOn_1, "AWJDelayAbrasiveWaterOn_1");
			this.AWJDelayAbrasiveWaterOn_1.MaxValue = ((double)(99));
			this.AWJDelayAbrasiveWaterOn_1.MaxValueEnabled = true;
			this.AWJDelayAbrasiveWaterOn_1.MinValue = ((double)(0));
			this.AWJDelayAbrasiveWaterOn_1.MinValueEnabled = true;
			this.AWJDelayAbrasiveWaterOn_1.Name = "AWJDelayAbrasiveWaterOn_1";
			this.AWJDelayAbrasiveWaterOn_1.SuffixMode = true;
			this.AWJDelayAbrasiveWaterOn_1.TextBackColor = System.Drawing.SystemColors.Window;
			this.AWJDelayAbrasiveWaterOn_1.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.AWJDelayAbrasiveWaterOn_1.USDecimalPlaces = 2;
			this.AWJDelayAbrasiveWaterOn_1.USEditUnit = DALVEREX.DORROTRA.UnitType.Second;
			//
			// label164
			//
			resources.ApplyResources(this.label164, "label164");
			this.label164.Name = "label164";
			//
			// AWJDelayWaterAbrasiveOff
			//
			this.AWJDelayWaterAbrasiveOff.DecimalPlaces = 2;
			this.AWJDelayWaterAbrasiveOff.DefaultColor = System.Drawing.Color.Blue;
			this.AWJDelayWaterAbrasiveOff.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			this.AWJDelayWaterAbrasiveOff.EditValue = 0d;
			this.AWJDelayWaterAbrasiveOff.FixedDecimals = true;
			resources.ApplyResources(this.AWJDelayWaterAbrasiveOff, "AWJDelayWaterAbrasiveOff");
			this.AWJDelayWaterAbrasiveOff.MaxValue = ((double)(99));
			this.AWJDelayWaterAbrasiveOff.MaxValueEnabled = true;
			this.AWJDelayWaterAbrasiveOff.MinValue = ((double)(0));
			this.AWJDelayWaterAbrasiveOff.MinValueEnabled = true;
			this.AWJDelayWaterAbrasiveOff.Name = "AWJDelayWaterAbrasiveOff";
			this.AWJDelayWaterAbrasiveOff.SuffixMode = true;
			this.AWJDelayWaterAbrasiveOff.TextBackColor = System.Drawing.SystemColors.Window;
			this.AWJDelayWaterAbrasiveOff.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.AWJDelayWaterAbrasiveOff.USDecimalPlaces = 2;
			this.AWJDelayWaterAbrasiveOff.USEditUnit = DALVEREX.DORROTRA.UnitType.Second;
			//
			// label165
			//
			resources.ApplyResources(this.label165, "label165");
			this.label165.Name = "label165";
			//
			// AWJDelayWaterAbrasiveOn
			//
			this.AWJDelayWaterAbrasiveOn.DecimalPlaces = 2;
			this.AWJDelayWaterAbrasiveOn.DefaultColor = System.Drawing.Color.Blue;
			this.AWJDelayWaterAbrasiveOn.EditUnit = DALVEREX.DORROTRA.UnitType.Second;
			this.AWJDelayWaterAbrasiveOn.EditValue = 0d;
			this.AWJDelayWaterAbrasiveOn.FixedDecimals = true;
			resources.ApplyResources(this.AWJDelayWaterAbrasiveOn, "AWJDelayWaterAbrasiveOn");
			this.AWJDelayWaterAbrasiveOn.MaxValue = ((double)(99));
			this.AWJDelayWaterAbrasiveOn.MaxValueEnabled = true;
			this.AWJDelayWaterAbrasiveOn.MinValue = ((double)(0));
			this.AWJDelayWaterAbrasiveOn.MinValueEnabled = true;
			this.AWJDelayWaterAbrasiveOn.Name = "AWJDelayWaterAbrasiveOn";
			this.AWJDelayWaterAbrasiveOn.SuffixMode = true;
			this.AWJDelayWaterAbrasiveOn.TextBackColor = System.Drawing.SystemColors.Window;
			this.AWJDelayWaterAbrasiveOn.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.AWJDelayWaterAbrasiveOn.USDecimalPlaces = 2;
			this.AWJDelayWaterAbrasiveOn.USEditUnit = DALVEREX.DORROTRA.UnitType.Second;
			//
			// tabPage4
			//
			this.tabPage4.Controls.Add(this.groupBox5);
			this.tabPage4.Controls.Add(this.Password);
			this.tabPage4.Controls.Add(this.ActivatePassword);
			resources.ApplyResources(this.tabPage4, "tabPage4");
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Tag = "Layout and password";
			this.tabPage4.UseVisualStyleBackColor = true;
			//
			// groupBox5
			//
			this.groupBox5.Controls.Add(this.button10);
			this.groupBox5.Controls.Add(this.MachineLayoutTemplate);
			this.groupBox5.Controls.Add(this.label122);
			this.groupBox5.Controls.Add(this.button9);
			this.groupBox5.Controls.Add(this.button8);
			this.groupBox5.Controls.Add(this.button7);
			this.groupBox5.Controls.Add(this.button6);
			this.groupBox5.Controls.Add(this.SheetValueScript);
			this.groupBox5.Controls.Add(this.label120);
			this.groupBox5.Controls.Add(this.OrganizerRegister);
			this.groupBox5.Controls.Add(this.label86);
			this.groupBox5.Controls.Add(this.OrganizerStart);
			this.groupBox5.Controls.Add(this.label83);
			this.groupBox5.Controls.Add(this.LeadAlgorithm);
			this.groupBox5.Controls.Add(this.label74);
			resources.ApplyResources(this.groupBox5, "groupBox5");
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.TabStop = false;
			//
			// button10
			//
			resources.ApplyResources(this.button10, "button10");
			this.button10.Image = DALVEREX.DORROTRA.Glyphs.save;
			this.button10.Name = "button10";
			this.button10.UseVisualStyleBackColor = true;
			this.button10.Click += new System.EventHandler(this.button10_Click);
			//
			// MachineLayoutTemplate
			//
			this.MachineLayoutTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.MachineLayoutTemplate.FormattingEnabled = true;
			resources.ApplyResources(this.MachineLayoutTemplate, "MachineLayoutTemplate");
			this.MachineLayoutTemplate.Name = "MachineLayoutTemplate";
			this.MachineLayoutTemplate.SelectedIndexChanged += new System.EventHandler(this.MachineLayoutTemplate_SelectedIndexChanged);
			//
			// label122
			//
			resources.ApplyResources(this.label122, "label122");
			this.label122.Name = "label122";
			//
			// button9
			//
			resources.ApplyResources(this.button9, "button9");
			this.button9.Image = DALVEREX.DORROTRA.StdBtnIcons.Edit;
			this.button9.Name = "button9";
			this.button9.UseVisualStyleBackColor = true;
			this.button9.Click += new System.EventHandler(this.button9_Click);
			//
			// button8
			//
			resources.ApplyResources(this.button8, "button8");
			this.button8.Image = DALVEREX.DORROTRA.StdBtnIcons.Edit;
			this.button8.Name = "button8";
			this.button8.UseVisualStyleBackColor = true;
			this.button8.Click += new System.EventHandler(this.button8_Click);
			//
			// button7
			//
			resources.ApplyResources(this.button7, "button7");
			this.button7.Image = DALVEREX.DORROTRA.StdBtnIcons.Edit;
			this.button7.Name = "button7";
			this.button7.UseVisualStyleBackColor = true;
			this.button7.Click += new System.EventHandler(this.button7_Click);
			//
			// button6
			//
			resources.ApplyResources(this.button6, "button6");
			this.button6.Image = DALVEREX.DORROTRA.StdBtnIcons.Edit;
			this.button6.Name = "button6";
			this.button6.UseVisualStyleBackColor = true;
			this.button6.Click += new System.EventHandler(this.button6_Click);
			//
			// SheetValueScript
			//
			this.SheetValueScript.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.SheetValueScript.FormattingEnabled = true;
			resources.ApplyResources(this.SheetValueScript, "SheetValueScript");
			this.SheetValueScript.Name = "SheetValueScript";
			this.SheetValueScript.SelectedIndexChanged += new System.EventHandler(this.SheetValueScript_SelectedIndexChanged);
			//
			// label120
			//
			resources.ApplyResources(this.label120, "label120");
			this.label120.Name = "label120";
			//
			// OrganizerRegister
			//
			this.OrganizerRegister.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.OrganizerRegister.FormattingEnabled = true;
			resources.ApplyResources(this.OrganizerRegister, "OrganizerRegister");
			this.OrganizerRegister.Name = "OrganizerRegister";
			this.OrganizerRegister.SelectedIndexChanged += new System.EventHandler(this.OrganizerRegister_SelectedIndexChanged);
			//
			// label86
			//
			resources.ApplyResources(this.label86, "label86");
			this.label86.Name = "label86";
			//
			// OrganizerStart
			//
			this.OrganizerStart.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.OrganizerStart.FormattingEnabled = true;
			resources.ApplyResources(this.OrganizerStart, "OrganizerStart");
			this.OrganizerStart.Name = "OrganizerStart";
			this.OrganizerStart.SelectedIndexChanged += new System.EventHandler(this.OrganizerStart_SelectedIndexChanged);
			//
			// label83
			//
			resources.ApplyResources(this.label83, "label83");
			this.label83.Name = "label83";
			//
			// LeadAlgorithm
			//
			this.LeadAlgorithm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.LeadAlgorithm.FormattingEnabled = true;
			resources.ApplyResources(this.LeadAlgorithm, "LeadAlgorithm");
			this.LeadAlgorithm.Name = "LeadAlgorithm";
			this.LeadAlgorithm.SelectedIndexChanged += new System.EventHandler(this.LeadAlgorithm_SelectedIndexChanged);
			//
			// label74
			//
			resources.ApplyResources(this.label74, "label74");
			this.label74.Name = "label74";
			//
			// Password
			//
			resources.ApplyResources(this.Password, "Password");
			this.Password.Name = "Password";
			//
			// ActivatePassword
			//
			resources.ApplyResources(this.ActivatePassword, "ActivatePassword");
			this.ActivatePassword.Name = "ActivatePassword";
			this.ActivatePassword.UseVisualStyleBackColor = true;
			this.ActivatePassword.CheckedChanged += new System.EventHandler(this.ActivatePassword_CheckedChanged);
			//
			// comboBox2
			//
			resources.ApplyResources(this.comboBox2, "comboBox2");
			this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox2.FormattingEnabled = true;
			this.comboBox2.Name = "comboBox2";
			this.comboBox2.SelectedIndexChanged += new System.EventHandler(this.comboBox2_SelectedIndexChanged_1);
			//
			// toolTip1
			//
			this.toolTip1.Popup += new System.Windows.Forms.PopupEventHandler(this.toolTip1_Popup);
			//
			// MachineForm2
			//
			this.AcceptButton = this.button1;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button2;
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.panel18);
			this.Controls.Add(this.comboBox2);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MachineForm2";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MachineForm2_FormClosing);
			this.Shown += new System.EventHandler(this.MachineForm2_Shown);
			this.panel11.ResumeLayout(false);
			this.panel11.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel3.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel28.ResumeLayout(false);
			this.panel28.PerformLayout();
			this.panel14.ResumeLayout(false);
			this.panel14.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.MaxNameLength)).EndInit();
			this.panel17.ResumeLayout(false);
			this.panel17.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.DrillToolPos)).EndInit();
			this.panel25.ResumeLayout(false);
			this.panel25.PerformLayout();
			this.panel16.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.MarkToolPos)).EndInit();
			this.panel33.ResumeLayout(false);
			this.panel33.PerformLayout();
			this.panel27.ResumeLayout(false);
			this.panel27.PerformLayout();
			this.panel20.ResumeLayout(false);
			this.panel20.PerformLayout();
			this.panel26.ResumeLayout(false);
			this.panel26.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.NumberOfZAxis)).EndInit();
			this.panel19.ResumeLayout(false);
			this.panel19.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ZMeasureMaxPoints)).EndInit();
			this.panel15.ResumeLayout(false);
			this.panel15.PerformLayout();
			this.panel5.ResumeLayout(false);
			this.panel5.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.NumberOfTools)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.panel18.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.groupBox13.ResumeLayout(false);
			this.groupBox13.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox10)).EndInit();
			this.groupBox6.ResumeLayout(false);
			this.groupBox6.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.tabPage2.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.tabPage3.PerformLayout();
			this.tabPage5.ResumeLayout(false);
			this.tabPage5.PerformLayout();
			this.panel10.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.SpecialToolPos)).EndInit();
			this.panel13.ResumeLayout(false);
			this.panel13.PerformLayout();
			this.tabPage6.ResumeLayout(false);
			this.tabPage6.PerformLayout();
			this.tabPage7.ResumeLayout(false);
			this.tabPage7.PerformLayout();
			this.tabPage8.ResumeLayout(false);
			this.tabPage8.PerformLayout();
			this.groupBox14.ResumeLayout(false);
			this.groupBox14.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.DecimalsSpeedTimes)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.DecimalesAngles)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.DecimalesSpeed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.DecimalesDelays)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.DecimalesMovement)).EndInit();
			this.tabPage9.ResumeLayout(false);
			this.tabPage9.PerformLayout();
			this.tabPage12.ResumeLayout(false);
			this.tabPage12.PerformLayout();
			this.panel4.ResumeLayout(false);
			this.panel4.PerformLayout();
			this.panel8.ResumeLayout(false);
			this.groupBox7.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).EndInit();
			this.panel7.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).EndInit();
			this.panel32.ResumeLayout(false);
			this.panel32.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.HeadDefaultTool)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
			this.tabPage14.ResumeLayout(false);
			this.tabPage14.PerformLayout();
			this.panel24.ResumeLayout(false);
			this.panel24.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.Head2DefaultTool)).EndInit();
			this.groupBox9.ResumeLayout(false);
			this.groupBox9.PerformLayout();
			this.panel21.ResumeLayout(false);
			this.panel21.PerformLayout();
			this.panel22.ResumeLayout(false);
			this.groupBox10.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).EndInit();
			this.panel23.ResumeLayout(false);
			this.groupBox11.ResumeLayout(false);
			this.groupBox12.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox9)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Head2Image)).EndInit();
			this.tabPage10.ResumeLayout(false);
			this.tabPage10.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.TubeImage)).EndInit();
			this.tabPage11.ResumeLayout(false);
			this.tabPage11.PerformLayout();
			this.panel9.ResumeLayout(false);
			this.panel9.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.SixAxisImage)).EndInit();
			this.groupBox8.ResumeLayout(false);
			this.tabPage13.ResumeLayout(false);
			this.tabPage13.PerformLayout();
			this.panel29.ResumeLayout(false);
			this.panel29.PerformLayout();
			this.panel6.ResumeLayout(false);
			this.panel6.PerformLayout();
			this.tabPage15.ResumeLayout(false);
			this.tabPage15.PerformLayout();
			this.JetPanel.ResumeLayout(false);
			this.JetPanel.PerformLayout();
			this.tabPage16.ResumeLayout(false);
			this.tabPage16.PerformLayout();
			this.tabPage4.ResumeLayout(false);
			this.tabPage4.PerformLayout();
			this.groupBox5.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
