namespace Cam2d2.PostProcess
{
    /// <summary>
    /// Flat set of operator choices for a waterjet run; every field starts false or zero until set.
    /// </summary>
    public class ProcessUserOptions
    {
        // General options
        public bool StartPumpAutomatically;			// Fill high pressure system and start water jet
        public bool SkipPressureInit;				// Do not wait for pressure/flow to be reached on init
        public bool SkipPressureChanges;			// Do not change pressure/flow
        public bool SkipAbrasiveFlowChanges;		// Do not change abrasive flow
        public bool SkipToolInit;					// Skip focus/tool init
        public bool StopAfterFirstCut;              // Do single drilling/cutting, wait for user input for continue
        public bool StopAfterFirstPart;				// Do single part, wait for user input for continue
        /// <summary>
        /// Kept apart from the two stop options above; no comment gives its effect.
        /// </summary>
        public bool SerialProduction;
        public bool StopPumpAutomatically;			// Stop water jet and release pressure at end of process
        public bool EndWithParkingPosition;			// Go to parking position at the end of processing

        // Drilling options
        public bool LiftZBetweenDrillings;			// Lift Z axis between drillings
        public bool PneumaticStrokeDrilling;		// Use pneumatic stroke for penetration

        // Etching options
        public bool LiftZBetweenEtching;			// Lift Z axis between etchings
        public bool PneumaticStrokeEtching;			// Use pneumatic stroke for engraving
        public bool InkjetMarking;					// Use inkjet system for marking

        // Piercing options
        public bool LiftZBetweenPiercing;			// Lift Z axis between piercings
        public bool PneumaticStrokePiercing;		// Use pneumatic stroke for penetration
        /// <summary>
        /// Stored alongside the piercing options; no comment gives its effect.
        /// </summary>
        public bool RotaryAxisPrefered;
        public bool UseTAC;							// Use Tool Angle Compensation

        // Cutting options
        public bool LiftZBetweenCutting;			// Lift Z axis between cuts
        public bool LiftZBetweenParts;				// Lift Z axis between parts
        public bool PneumaticStrokeCutting;			// Use pneumatic stroke for cutting
        /// <summary>
        /// When set, a hole that already exists is not reused as a start point.
        /// </summary>
        public bool PiercingAlways;					// Always do piercing, never take ready hole

        // Logging options
        public bool AddComments;
        public bool ViewOutputFile;
        public bool CopyToBackupFolder;

        // Anti scaling
        public double Underlay;
        public double ToolDiameter;
    }
}
