/*
 * Holds mutable settings for bevelling a loop: on/off flags, a tilt or the choice to take tilt
 * from the machine, a turn angle and a loop radius. Instances can be built with defaults, copied
 * field by field, or filled from arguments.
 */
using System.Windows.Media.Animation;

namespace Cam2d2.Bev5xV2
{
    public class BevelLoopSettings
    {
        /// <summary>
        /// New instances start with Off and TiltByMachine set to true, and the other fields at
        /// false or zero.
        /// </summary>
        public bool Off = true;
        public bool All;
        public double Tilt;      
        public bool TiltByMachine=true;
        public double TurnAngle;
        public double LoopRadius;

        public BevelLoopSettings()
        {

        }
        /// <summary>
        /// Copies every field, so later changes to the new instance leave tocopy unchanged.
        /// </summary>
        public BevelLoopSettings(BevelLoopSettings tocopy)
        {
            Off = tocopy.Off;
            All = tocopy.All;
            Tilt = tocopy.Tilt;
            TiltByMachine = tocopy.TiltByMachine;
            TurnAngle = tocopy.TurnAngle;
            LoopRadius = tocopy.LoopRadius;
        }
        public BevelLoopSettings(bool off, bool all, double tilt,bool tiltbymachine, double turnangle, double minradius)
        {
            Off = off;
            All = all;
            Tilt = tilt;
            TiltByMachine = tiltbymachine;
            TurnAngle = turnangle;
            // The minradius argument is stored in LoopRadius.
            LoopRadius = minradius;
        }
    }
}
