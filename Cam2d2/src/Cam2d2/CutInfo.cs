/*
 * Plain data holders for cutting jobs: pre-piercing points with their lead-in details, drill holes
 * tied to a part and a contour index, and per-part text blocks for marking, drilling,
 * pre-piercing, cutting and measuring, along with the part's drill holes. Beyond field defaults,
 * none of these classes has any behavior.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace Cam2d2
{
    #region PrePiercingData class
    public class PrePiercingData
    {
        public double X, Y, Z, Diameter;
        public string Attribute = "";
        public int Ptype;
        public string Leadname; // 해당 리드인의 이름
        public string Nodename; // 해당 Node의 이름 
        public Vector3d Cutdir;      // Cutting방향
        public int Flag = 0;
        public Vector3d Leadplane;   // lead-in normal
        public double CAxis;
        /// <summary>
        /// ABC starts as null here, unlike in DrillData, so readers must check it before use.
        /// </summary>
        public Vector3d ABC = null;  // 5축장비를 위한 A,B,C 각도 변수
        public bool Drill;
        public double DrillDepth = 0;
        public string TPToolSet = "";
        public PrePiercingData() { }
    }
    #endregion

    public class DrillData
    {
        public double X, Y, Z, Diameter;
        public string Attrib;
        public double Depth;
        public EntityPart prt;
        public int cidx;
        public Vector3d ABC = new Vector3d(0.0, 0.0, 0.0);
        public string TPToolSet = "";
        public DrillData(double x, double y, double z, double d, string a, double depth, EntityPart prt, int cidx, string tptoolset, Vector3d abc)
        {
            X = x;
            Y = y;
            Z = z;
            Diameter = d;
            Attrib = a;
            Depth = depth;
            this.prt = prt;
            this.cidx = cidx;
            TPToolSet = tptoolset;
            ABC = abc;
            // A null abc argument is replaced by (0,0,0), so ABC is non-null right after
            // construction.
            if (ABC == null)
                ABC = new Vector3d(0.0, 0.0, 0.0);
        }
    }

    public class CutPartData
    {
        public EntityPart Part;
        public string Marking = "";
        public string Drilling = "";
        public string PrePiercing = "";
        public string Cutting = "";
        public string Measure = "";
        /// <summary>
        /// Both lists start empty rather than null, so callers can add to them at once.
        /// </summary>
        public List<Pair<int, string>> NoOpt = new List<Pair<int, string>>();
        public List<DrillData> DrillData = new List<DrillData>();
    }
}
