/*
 * Holds one NC program line together with the simulated machine state at that line: position, arc,
 * head angles, tool vector, absolute axis values, model displacement and the overlay text shown
 * while it plays. The fields marked for undo let a simulation step back to this line, and the
 * collision fields feed the playback screen.
 */
using System.Collections.Generic;
using System.Drawing;
using DALVEREX.Genamo;

namespace Cam2d2.Sim3d2
{
    public class NCLine
    {
        public string Code;
        public Arc2d Arc; //valid if plane inited, otherwise NULL if origline = null
        public Point3d Pos;
        public double MajorAngle;
        public double MinorAngle;
        public bool Rapid;
        public bool AngleInterpolation = true;/// as opposed to vector interpolation for proper collision detection
        public Vector3d ToolVector;
        public bool CuttingOn;
        public double AbsoluteCAxis; //for undo
        public double AbsoluteDAxis;
        public double SimTime = -1.0;//only for undo
        public string SimText = ad.ajm.dkb();
        public Vector3d ModelDisplacement = new Vector3d(0,0,0);//for undo
        public List<SimNode> SimNodes = new List<SimNode>();//for undo
        public double AbsoluteLinear1;//for undo
        public double AbsoluteRot1;//for undo
        public int listBoxIndex=0;
        public Color SimTextColor;
        public float SimTextHeight;
        public bool Collide;//for playback screen
        public bool Tilt;//for playback screen
        public List<Pair<double, bool>> CollisionPars = new List<Pair<double, bool>>();//for playback screen

        /// <summary>
        /// Fields not in the parameter list (ToolVector, AngleInterpolation, Collide, Tilt,
        /// CollisionPars, SimNodes, listBoxIndex) keep their declared defaults and must be set by
        /// the caller afterwards.
        /// </summary>
        public NCLine(string code, Arc2d arc, Point3d pos, double majang, double minang, bool rapid, bool cutting_on, double abs_caxis, double abs_daxis, double simtime, Vector3d ModelDisplacement, double abs_l1axis, string simtext, Color simtextcolor, float simtextheight, double abs_rot1)
        {
            Code = code;
            Arc = arc;
            Pos = pos;
            MajorAngle = majang;
            MinorAngle = minang;
            Rapid = rapid;
            CuttingOn = cutting_on;
            AbsoluteCAxis = abs_caxis;
            AbsoluteDAxis = abs_daxis;
            SimTime = simtime;
            // The displacement is stored as a new Vector3d built from the argument rather than as
            // the caller's own reference.
            this.ModelDisplacement = new Vector3d(ModelDisplacement);
            AbsoluteLinear1 = abs_l1axis;
            AbsoluteRot1 = abs_rot1;
            SimText = simtext;
            SimTextColor = simtextcolor;
            SimTextHeight = simtextheight;
        }

        /// <summary>
        /// Returning only the raw code means any list or text display of this object shows the NC
        /// line as written.
        /// </summary>
        public override string ToString()
        {
            return Code;
        }
    }
}
