using DALVEREX.DORROTRA;

namespace DORROTRA.CAMTools
{
    /// <summary>
    /// The CAM tools' settings kept with a drawing (registered by ModuleBoot on every new drawing
    /// and written/read with the drawing's variables): each command offers its last value as the
    /// default next time.
    /// </summary>
    public class CAMToolsVariables : VariableSpace
    {
        public CAMToolsVariables(Drawing owner) : base(owner)
        {
        }

        public double CurvefitTolerance { get; set; } = 0.01;

        public double CleanUpTolerance { get; set; } = 0.01;

        public double VectorizeTolerance { get; set; } = 0.01;

        public double BoundaryScanTolerance { get; set; } = 0.01;

        public double DivideDist { get; set; } = 10;

        public double PolyJointWidth { get; set; } = 1;
    }
}
