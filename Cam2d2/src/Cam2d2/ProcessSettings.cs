/*
 * Holds the settings for one processing run and the result of that run. ProcessSettings carries
 * compensation radii, option flags, tiling values and the current operation list. IsLastCut
 * searches forward through that list, and IsEquivalentWith compares a set of fields, using
 * Calc.Equals for most of them and checking tile values only when tiling is on. The copy
 * constructor copies the fields it names and shares the PartEntityLUT dictionary by reference.
 * ProcessResult pairs an output file name with its simulation nodes.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
    public class ProcessSettings
    {
   

        /// <summary>
        /// 0.5 is only the starting value; the two-radius constructor replaces both radii.
        /// </summary>
        public double CompensationRadius = 0.5;
        public double BevelCompensationRadius = 0.5;
        public bool ApplyTAC;
        public bool ApplyLAG;
        public bool ApplyVOC;
        public bool PrematureAbrasiveSplit;
        public string PreparationFile;
        public bool PiercingAlways;
        public PrePiercingData PrePiercing;
        public bool PrintJob;
        public bool PrintCost;


   
        /// <summary>
        /// Returns true when no PrepCut, PrepCut4 with HasCutting, or PrepCut4Slave follows pb. It
        /// returns false when pb is not in the list. For example, in [cut A, PrepCut4 without
        /// cutting], A is the last cut.
        /// </summary>
        public bool IsLastCut(PrepBase pb)
        {
            int idx = CurrentOperations.IndexOf(pb);
            if (idx < 0)
                return false;
            // Only operations after pb are checked, so earlier cuts do not affect the result; a pb
            // at the end of the list returns true.
            for (int i = (idx+1); i < CurrentOperations.Count; i++)
            {
                if (CurrentOperations[i] is PrepCut)
                    return false;
                if (CurrentOperations[i] is PrepCut4
                    && (CurrentOperations[i] as PrepCut4).HasCutting
                    )
                    return false;
                if (CurrentOperations[i] is PrepCut4Slave)
                    return false;
            }


            return true;
        }
       
        // Tiling
        public bool IsTileCut;
        public double TileDX = 100.0;
        public double TileDY = 100.0;
        public double TileStopX;
        public double TileStopY;
        public int TileRows;
        public double TileCols;
        public double TubeRotation;
        /// <summary>
        /// IsLastCut calls IndexOf on this list, so it has to be assigned before that call.
        /// </summary>
        public List<PrepBase> CurrentOperations;
        /// <summary>
        /// This dictionary is shared, not copied, by the copy constructor, so a change made through
        /// one instance shows in the other.
        /// </summary>
        public Dictionary<int, LinkListNode<Entity>> PartEntityLUT = new Dictionary<int, LinkListNode<Entity>>();


        public ProcessSettings(double compensationRadius, double bevelCompensationRadius)
        {
            CompensationRadius = compensationRadius;
            BevelCompensationRadius = bevelCompensationRadius;
        }

        public ProcessSettings(ProcessSettings toCopy)
        {
            CompensationRadius = toCopy.CompensationRadius;
            ApplyTAC = toCopy.ApplyTAC;
            ApplyLAG = toCopy.ApplyLAG;
            ApplyVOC = toCopy.ApplyVOC;

            PreparationFile = toCopy.PreparationFile;
            PrintCost = toCopy.PrintCost;
            PrintJob = toCopy.PrintJob;


            IsTileCut = toCopy.IsTileCut;
            TileDX = toCopy.TileDX;
            TileDY = toCopy.TileDY;
            TileStopX = toCopy.TileStopX;
            TileStopY = toCopy.TileStopY;
            TileRows = toCopy.TileRows;
            TileCols = toCopy.TileCols;
            PrematureAbrasiveSplit = toCopy.PrematureAbrasiveSplit;
            TubeRotation = toCopy.TubeRotation;

            // we dont need to update part entity lut
            PartEntityLUT = toCopy.PartEntityLUT;
        }

        // compares that Nestcutsettings is equal in both. If so no need to recalculate.
        public bool IsEquivalentWith(ProcessSettings procSet)
        {
            // A null argument is never equivalent.
            if (procSet == null)
                return false;
            if (!Calc.Equals(procSet.CompensationRadius, CompensationRadius))
                return false;

            if (!Calc.Equals(procSet.BevelCompensationRadius, BevelCompensationRadius))
                return false;

            if (!Calc.Equals(procSet.ApplyTAC, ApplyTAC))
                return false;
            if (!Calc.Equals(procSet.ApplyLAG, ApplyLAG))
                return false;
            if (!Calc.Equals(procSet.ApplyVOC, ApplyVOC))
                return false;

            if (procSet.IsTileCut != IsTileCut)
                return false;

            if (procSet.PrintJob != PrintJob)
                return false;
            if (procSet.PrintCost != PrintCost)
                return false;
            if (procSet.PiercingAlways != PiercingAlways)
                return false;


            // IsTileCut was already found equal above, so tile values are compared only when both
            // instances tile. Two non-tiling settings with different tile sizes still count as
            // equal.
            if (IsTileCut)
            {
                if (!Calc.Equals(procSet.TileDX, TileDX))
                    return false;
                if (!Calc.Equals(procSet.TileDY, TileDY))
                    return false;
                if (!Calc.Equals(procSet.TileStopX, TileStopX))
                    return false;
                if (!Calc.Equals(procSet.TileStopY, TileStopY))
                    return false;
                if (!Calc.Equals(procSet.TileRows, TileRows))
                    return false;
                if (!Calc.Equals(procSet.TileCols, TileCols))
                    return false;
            }

            // Fields not compared, such as PreparationFile, PrePiercing, TubeRotation and
            // PrematureAbrasiveSplit, do not affect the result.
            return true;
        }
    }

    public class ProcessResult
    {
        public string GeneratedOutFile = string.Empty;
        public List<SimNode> SimNodes = new List<SimNode>();

        /// <summary>
        /// The simNodes list is stored as passed, so the caller and this result share one list.
        /// </summary>
        public ProcessResult(string ncFileName, List<SimNode> simNodes)
        {
            GeneratedOutFile = ncFileName;
            SimNodes = simNodes;
        }
    }
}
