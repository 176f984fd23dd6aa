/*
 * Keeps per-drawing CAD settings such as plot, hatch, text, shape-default, point and font values
 * on top of VariableSpace. Every setter passes the property name, the old value and the new value
 * to the inherited RecordPropertyChange, then stores the new value. Four setters check their input
 * first and throw before anything is recorded, so a rejected value leaves both the field and the
 * change record as they were.
 */
using System;
using System.Xml.Serialization;

using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
    /// <summary>
    /// Handles cad variables.  Currently being used for 
    /// tracking lines, rect, circle and hatch modes.
    /// </summary>
    public class CADVariables : VariableSpace
    {
        /// <summary>
        /// The owning drawing goes straight to VariableSpace, and this class keeps no reference of
        /// its own.
        /// </summary>
        public CADVariables(Drawing owner)
            : base(owner)
        {
        }

        #region Private Members
        private int plotsize = -1; // -1 is undefined
        private bool plotportrait = true;

        /// <summary>
        /// These initializers are the values a new drawing's variables start with until a setter
        /// changes them.
        /// </summary>
        private HatchStyle hatchstylemode = HatchStyle.Diagonal;
        private double hatchangle = System.Math.PI / 4; //45 degrees
        private double textheight = 1;
        private int ngonedges = 6;
        private double circledefaultradius = 1;
        private double swellradius = 1;
        private double obroundradius = 1;
        private double chamferdist1 = 1;
        private double chamferdist2 = 1;

        private double hatchspacing = 1;
        private double hatchscale = 1;
        private string hatchpattern = "ANSI31";

        private double defoffsetdist = 10;

        private int ptstyle = 3;
        private int ptsize = 7;

        private double filletrad = 10;

        private string currentfont = "Simplex";

        private string currentfonttext = "Simplex";
        #endregion

        #region Public Members
        /// <summary>
        /// Each setter calls RecordPropertyChange before assigning, so the old argument is still
        /// the prior value. No equality check is made, so setting an unchanged value still produces
        /// a call.
        /// </summary>
        public int PlotSize { get { return plotsize; } set { RecordPropertyChange("PlotSize", plotsize, value); plotsize = value; } }
        public bool PlotPortrait { get { return plotportrait; } set { RecordPropertyChange("PlotPortrait", plotportrait, value); plotportrait = value; } }
        public HatchStyle HatchStyleMode { get { return hatchstylemode; } set { RecordPropertyChange("HatchStyleMode", hatchstylemode, value); hatchstylemode = value; } }
        public double HatchAngle { get { return hatchangle; } set { RecordPropertyChange("HatchAngle", hatchangle, value); hatchangle = value; } }
        public double TextHeight { get { return textheight; } set { RecordPropertyChange("TextHeight", textheight, value); textheight = value; } }
        public int NGonEdges { get { return ngonedges; } set { RecordPropertyChange("NGonEdges", ngonedges, value); ngonedges = value; } }
        public double CircleDefaultRadius { get { return circledefaultradius; } set { RecordPropertyChange("CircleDefaultRadius", circledefaultradius, value); circledefaultradius = value; } }
        public double SwellRadius { get { return swellradius; } set { RecordPropertyChange("SwellRadius", swellradius, value); swellradius = value; } }
        public double ObroundRadius { get { return obroundradius; } set { RecordPropertyChange("ObroundRadius", obroundradius, value); obroundradius = value; } }
        public double ChamferDist1 { get { return chamferdist1; } set { RecordPropertyChange("ChamferDist1", chamferdist1, value); chamferdist1 = value; } }
        public double ChamferDist2 { get { return chamferdist2; } set { RecordPropertyChange("ChamferDist2", chamferdist2, value); chamferdist2 = value; } }

        public double HatchSpacing { get { return hatchspacing; } set { RecordPropertyChange("HatchSpacing", hatchspacing, value); hatchspacing = value; } }
        public double HatchScale { get { return hatchscale; } set { RecordPropertyChange("HatchScale", hatchscale, value); hatchscale = value; } }
        public string HatchPattern { get { return hatchpattern; } set { RecordPropertyChange("HatchPattern", hatchpattern, value); hatchpattern = value; } }

        public double DefaultOffsetDistance
        {
            get { return defoffsetdist; }
            set
            {
                // Only negatives are rejected: 0 passes, and -1 throws without recording a change.
                if (value < 0)
                    throw new Exception("Value must be positive: " + value);
                RecordPropertyChange("DefaultOffsetDist", defoffsetdist, value);
                defoffsetdist = value;
            }
        }

        public int PointStyle
        {
            get { return ptstyle; }
            set
            {
                // Only the twenty listed codes are accepted. For example, 32 passes, while 5 or 31
                // throws before anything is recorded.
                if (!Array.Exists<int>(new int[] { 0,1,2,3,4,
                                            32,33,34,35,36,
                                            64,65,66,67,68,
                                            96,97,98,99,100 }, v => v == value))
                    throw new Exception("Not valid point style: " + value);
                RecordPropertyChange("PointStyle", ptstyle, value);
                ptstyle = value;
            }
        }
        public int PointSize
        {
            get { return ptsize; }
            set
            {
                // The same non-negative rule as the offset distance applies here: 0 is allowed and
                // any negative value throws.
                if (value < 0)
                    throw new Exception("Value must be positive: " + value);
                RecordPropertyChange("PointSize", ptsize, value);
                ptsize = value;
            }
        }

        public double FilletRadius
        {
            get { return filletrad; }
            set
            {
                // As with the other checked setters, a negative radius throws and leaves the
                // current radius and the change record unchanged.
                if (value < 0)
                    throw new Exception("Value must be positive: " + value);
                RecordPropertyChange("FilletRadius", filletrad, value);
                filletrad = value;
            }
        }

        /// <summary>
        /// CurrentFont and CurrentFontText are separate fields with the same default, and setting
        /// one never changes the other.
        /// </summary>
        public string CurrentFont { get { return currentfont; } set { RecordPropertyChange("CurrentFont", currentfont, value); currentfont = value; } }
        public string CurrentFontText { get { return currentfonttext; } set { RecordPropertyChange("CurrentFontText", currentfonttext, value); currentfonttext = value; } }
        #endregion
    }
}
