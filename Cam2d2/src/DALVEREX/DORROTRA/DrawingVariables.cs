/*
 * Holds the settings of one drawing: units and precision, the current layer, line type, colour and
 * weight, the insert-command defaults, limits, grid, note and dimension style. The drawing itself
 * is handed to VariableSpace. Setters that take part in undo first validate or normalise the
 * value, then pass a key, the old value and the new value to RecordPropertyChange, and only then
 * store the value. Some setters throw on bad input, some clamp it and some replace null.
 * UnitSystem raises a system event, and DIMDecimalPlaces takes its default lazily from UnitSystem,
 * so those two depend on each other.
 */
using System;
using DALVEREX.Genamo;
using System.Collections.Generic;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Drawing-wide settings; most setters record the old and new value through
    /// RecordPropertyChange before assigning, so the change can be undone.
    /// </summary>
    public class DrawingVariables : VariableSpace
    {
        /// <summary>
        /// The setter is internal and there is no initializer, so the list is null until code
        /// inside the assembly sets it.
        /// </summary>
        public List<devDept.Eyeshot.Camera> SimCameraList { get; internal set; }

        /// <summary>
        /// This field has no initializer, so it starts at the enum's default value. The UnitSystem
        /// setter allows a change only while the value is Metric or USInch.
        /// </summary>
        UnitSystem unisys;
        /// <summary>
        /// Angular and linear precision are limited to 0 to 15 digits by their setters.
        /// </summary>
        int auprec = 3;
        double customBumpDist = -1;
        UnitType autype = UnitType.DegreesCCW;
        int luprec = 4;
        /// <summary>
        /// Starts at the origin. Every assignment through LastPoint is recorded.
        /// </summary>
        Point2d lastpoint = Point2d.Origo;
        UnitType lutype = UnitType.Millimeter;
        /// <summary>
        /// This field and currentlayer hold list nodes rather than the line type or layer itself,
        /// and both are null until set.
        /// </summary>
        DALVEREX.Genamo.LinkListNode<LineType> currentlt;
        DALVEREX.Genamo.LinkListNode<Layer> currentlayer;
        LineTypeID currentlinetypeid = LineTypeID.ByLayer;
        /// <summary>
        /// Colour 256 is the default current colour.
        /// </summary>
        int curcol = CadColor.ByLayer;
        LineWeightID curlwt = LineWeightID.ByLayer;
        /// <summary>
        /// Both line type scales start at 1 and are stored as given, with no range check.
        /// </summary>
        double globltscale = 1;
        double curltscale = 1;
        double lwtscale = 7;
        bool machinetemplatevisible = true;
        /// <summary>
        /// Starts from the value ad.ajm.dkb() returns. The same call seeds note, LastPreset and
        /// dimLayer.
        /// </summary>
        string cmdinsblknam = ad.ajm.dkb();
        /// <summary>
        /// By default all three flags are set: position, scale and angle are taken on screen.
        /// </summary>
        InsertFlags cmdinsflags = InsertFlags.OnScreenPosition | InsertFlags.OnScreenScale | InsertFlags.OnScreenAngle;
        Point2d cmdinspos = Point2d.Origo;
        double cmdinsang;
        /// <summary>
        /// The X and Y scale are both 1 by default. cmdinsang has no initializer and starts at 0.
        /// </summary>
        Point2d cmdinsscale = new Point2d(1, 1);
        /// <summary>
        /// Limit1 and Limit2 are set separately, each under its own undo key, and nothing here puts
        /// them in order.
        /// </summary>
        Point2d limit1 = Point2d.Origo;
        Point2d limit2 = new Point2d(210, 297);
        GridMode gridmode;
        /// <summary>
        /// The grid spacing defaults to 10 in both directions, and the setters keep it at 1E-06 or
        /// more.
        /// </summary>
        double griddx = 10;
        double griddy = 10;
        /// <summary>
        /// note and shownoteonopen are public fields as well as the backing of Note and
        /// ShowNoteOnOpen, so either route writes the same value.
        /// </summary>
        public string note = ad.ajm.dkb();
        public bool shownoteonopen = true;
        /// <summary>
        /// An auto-property with no undo recording and no null check.
        /// </summary>
        public string LastPreset { get; set; } = ad.ajm.dkb();

        // DIM
        int dimLineColor = CadColor.Yellow;
        int dimTextColor = CadColor.Green;
        bool dimSuppressZeroes;
        /// <summary>
        /// Text height and arrow length both start at 3.5 and are stored as given.
        /// </summary>
        double dimTextHeight = 3.5;
        double dimTextGap = 0.625;
        double dimWitnessLineExtension = 1.25;
        double dimWitnessLineOffset = 0.625;
        string dimLayer = ad.ajm.dkb();
        double dimValueScaling = 1;
        /// <summary>
        /// -1 marks the value as not chosen yet (see DIMDecimalPlaces).
        /// </summary>
        int dimDecimalPlaces = -1;
        int dimAngularDecimalPlaces = 1;
        double dimArrowLength = 3.5;
        double dimFirstDimensionSnap = 12;
        double dimAdjacentDimensionSnap = 10;
        double dimDimensionScaling = 1;

        /// <summary>
        /// Only the drawing is passed on, to VariableSpace. Nothing else is set up here, so every
        /// field keeps its initializer.
        /// </summary>
        public DrawingVariables(Drawing drw)
          : base(drw)
        {
        }

        public int AngularPrecision
        {
            get
            {
                return this.auprec;
            }
            set
            {
                // Out-of-range values throw and leave the stored value and undo history unchanged.
                if (value < 0 || value > 15)
                    throw new Exception(LTF.NotPossible);
                // The key from ad.ajm.xka() names this property in the record. Every recorded
                // property passes its own key the same way.
                this.RecordPropertyChange(ad.ajm.xka(), this.auprec, value);
                this.auprec = value;
            }
        }

        /// <summary>
        /// This setter records no undo step.
        /// </summary>
        public double CustomBumpDist
        {
            get
            {
                return this.customBumpDist;
            }
            set
            {
                this.customBumpDist = value;
            }
        }

        public UnitType AngularUnits
        {
            get
            {
                return this.autype;
            }
            set
            {
                // Any UnitType is stored, with no check.
                this.RecordPropertyChange(ad.ajm.xkb(), this.autype, value);
                this.autype = value;
            }
        }

        public int LinearPrecision
        {
            get
            {
                return this.luprec;
            }
            set
            {
                // The same 0 to 15 rule as AngularPrecision, checked before anything is recorded.
                // LinearPrecision = 16 throws and keeps the current value.
                if (value < 0 || value > 15)
                    throw new Exception(LTF.NotPossible);
                this.RecordPropertyChange(ad.ajm.xkc(), this.luprec, value);
                this.luprec = value;
            }
        }

        public Point2d LastPoint
        {
            get
            {
                return this.lastpoint;
            }
            set
            {
                // Every assignment is recorded, so a series of point picks adds one entry per
                // pick.
                this.RecordPropertyChange(ad.ajm.xkd(), this.lastpoint, value);
                this.lastpoint = value;
            }
        }

        public UnitType LinearUnits
        {
            get
            {
                return this.lutype;
            }
            set
            {
                this.RecordPropertyChange(ad.ajm.xke(), this.lutype, value);
                this.lutype = value;
            }
        }

        public UnitSystem UnitSystem
        {
            get
            {
                return this.unisys;
            }
            set
            {
                // Setting the same value is a no-op, so no undo step or change event is raised.
                if (this.unisys == value)
                    return;
                // The unit system can only be changed while it is still Metric or USInch; otherwise
                // the setter throws.
                if (this.unisys != UnitSystem.Metric && this.unisys != UnitSystem.USInch)
                    throw new Exception(LTF.NotPossible);
                // After this, DIMDecimalPlaces, if still unset, takes its default from the new
                // system on its next read.
                this.RecordPropertyChange(ad.ajm.xip(), this.unisys, value);
                this.unisys = value;
                // The event fires after the new value is stored, so handlers see the updated
                // system.
                SystemEvents.TriggerOnUnitSystemChanged(CoreAPI.CurrentDrawing);
            }
        }

        public LineTypeID CurrentLineTypeID
        {
            get
            {
                return this.currentlinetypeid;
            }
            set
            {
                this.RecordPropertyChange(ad.ajm.xkf(), this.currentlinetypeid, value);
                this.currentlinetypeid = value;
            }
        }

        public DALVEREX.Genamo.LinkListNode<LineType> CurrentLineType
        {
            get
            {
                return this.currentlt;
            }
            set
            {
                // The node reference itself is what is passed as the old and new value.
                this.RecordPropertyChange(ad.ajm.xkg(), this.currentlt, value);
                this.currentlt = value;
            }
        }

        public DALVEREX.Genamo.LinkListNode<Layer> CurrentLayer
        {
            get
            {
                return this.currentlayer;
            }
            set
            {
                // As with CurrentLineType, the node reference is passed as the old and new value.
                this.RecordPropertyChange(ad.ajm.xkh(), this.currentlayer, value);
                this.currentlayer = value;
            }
        }

        public int CurrentColor
        {
            get
            {
                return this.curcol;
            }
            set
            {
                // Any int is accepted, with no check against a colour range.
                this.RecordPropertyChange(ad.ajm.xki(), this.curcol, value);
                this.curcol = value;
            }
        }

        public LineWeightID CurrentLineWeight
        {
            get
            {
                return this.curlwt;
            }
            set
            {
                this.RecordPropertyChange(ad.ajm.xkj(), this.curlwt, value);
                this.curlwt = value;
            }
        }

        public double GlobalLineTypeScale
        {
            get
            {
                return this.globltscale;
            }
            set
            {
                // Stored as given, with no range check.
                this.RecordPropertyChange(ad.ajm.xkk(), this.globltscale, value);
                this.globltscale = value;
            }
        }

        public double CurrentLineTypeScale
        {
            get
            {
                return this.curltscale;
            }
            set
            {
                this.RecordPropertyChange(ad.ajm.xkl(), this.curltscale, value);
                this.curltscale = value;
            }
        }

        public double LineWeightScale
        {
            get
            {
                return this.lwtscale;
            }
            set
            {
                // Values are clamped to 0.001 through 1000 before being stored.
                if (value < 0.001)
                    value = 0.001;
                // For example, 0 is stored as 0.001 and 5000 as 1000.
                if (value > 1000.0)
                    value = 1000.0;
                this.RecordPropertyChange(ad.ajm.xkl(), this.curltscale, value);
                this.lwtscale = value;
            }
        }

        /// <summary>
        /// Template visibility, the note and the DIM settings below are not recorded for undo.
        /// </summary>
        public bool MachineTemplateVisible
        {
            get
            {
                return this.machinetemplatevisible;
            }
            set
            {
                this.machinetemplatevisible = value;
            }
        }

        public string CommandInsertBlockName
        {
            get
            {
                return this.cmdinsblknam;
            }
            set
            {
                // Null is silently ignored, so the previous block name is kept.
                if (value == null)
                    return;
                this.RecordPropertyChange(ad.ajm.xkm(), this.cmdinsblknam, value);
                this.cmdinsblknam = value;
            }
        }

        public InsertFlags CommandInsertFlags
        {
            get
            {
                return this.cmdinsflags;
            }
            set
            {
                // The flags combine with |, and the whole set is replaced and recorded in one
                // step.
                this.RecordPropertyChange(ad.ajm.xkn(), this.cmdinsflags, value);
                this.cmdinsflags = value;
            }
        }

        public Point2d CommandInsertPos
        {
            get
            {
                return this.cmdinspos;
            }
            set
            {
                this.RecordPropertyChange(ad.ajm.xko(), this.cmdinspos, value);
                // The insert position, angle and scale below are each recorded under their own
                // key, with no checks.
                this.cmdinspos = value;
            }
        }

        public double CommandInsertAng
        {
            get
            {
                return this.cmdinsang;
            }
            set
            {
                this.RecordPropertyChange(ad.ajm.xkp(), this.cmdinsang, value);
                this.cmdinsang = value;
            }
        }

        public Point2d CommandInsertScale
        {
            get
            {
                return this.cmdinsscale;
            }
            set
            {
                this.RecordPropertyChange(ad.ajm.xkq(), this.cmdinsscale, value);
                this.cmdinsscale = value;
            }
        }

        public Point2d Limit1
        {
            get
            {
                return this.limit1;
            }
            set
            {
                // Each corner is recorded on its own, so moving both takes two entries.
                this.RecordPropertyChange(ad.ajm.xkr(), this.limit1, value);
                this.limit1 = value;
            }
        }

        public Point2d Limit2
        {
            get
            {
                return this.limit2;
            }
            set
            {
                this.RecordPropertyChange(ad.ajm.xks(), this.limit2, value);
                this.limit2 = value;
            }
        }

        public GridMode GridMode
        {
            get
            {
                return this.gridmode;
            }
            set
            {
                // Any GridMode value is stored and recorded.
                this.RecordPropertyChange(ad.ajm.xkt(), this.gridmode, value);
                this.gridmode = value;
            }
        }

        public double GridDX
        {
            get
            {
                return this.griddx;
            }
            set
            {
                // Spacing is stored as a positive value of at least 1E-06, so a zero or negative
                // entry never gives zero grid spacing.
                value = Math.Abs(value);
                if (value < 1E-06)
                    value = 1E-06;
                // The normalised value, not the one passed in, is both recorded and stored. For
                // example, -5 becomes 5 and 0 becomes 1E-06.
                this.RecordPropertyChange(ad.ajm.nqy(), this.griddx, value);
                this.griddx = value;
            }
        }

        public double GridDY
        {
            get
            {
                return this.griddy;
            }
            set
            {
                value = Math.Abs(value);
                if (value < 1E-06)
                    value = 1E-06;
                // The same normalisation as GridDX, recorded under its own key.
                this.RecordPropertyChange(ad.ajm.nqx(), this.griddy, value);
                this.griddy = value;
            }
        }

        public string Note
        {
            get { return note; }
            // Null is accepted and stored as given, unlike DIMLayer.
            set { note = value; }
        }

        public bool ShowNoteOnOpen
        {
            get { return shownoteonopen; }
            set { shownoteonopen = value; }
        }

        public int DIMLineColor
        {
            get
            {
                return this.dimLineColor;
            }
            set
            {
                // The DIM colours are plain ints, stored as given. Their defaults come from
                // CadColor.Yellow and CadColor.Green.
                this.dimLineColor = value;
            }
        }

        public int DIMTextColor
        {
            get
            {
                return this.dimTextColor;
            }
            set
            {
                this.dimTextColor = value;
            }
        }

        public bool DIMSupressZeroes
        {
            get
            {
                return this.dimSuppressZeroes;
            }
            set
            {
                this.dimSuppressZeroes = value;
            }
        }

        public double DIMTextHeight
        {
            get
            {
                return this.dimTextHeight;
            }
            set
            {
                // Text height, gap and witness line values accept any double, zero and negative
                // ones included.
                this.dimTextHeight = value;
            }
        }

        public double DIMTextGap
        {
            get
            {
                return this.dimTextGap;
            }
            set
            {
                this.dimTextGap = value;
            }
        }

        public double DIMWitnessLineExtension
        {
            get
            {
                return this.dimWitnessLineExtension;
            }
            set
            {
                this.dimWitnessLineExtension = value;
            }
        }

        public double DIMWitnessLineOffset
        {
            get
            {
                return this.dimWitnessLineOffset;
            }
            set
            {
                this.dimWitnessLineOffset = value;
            }
        }

        public string DIMLayer
        {
            get
            {
                return this.dimLayer;
            }
            set
            {
                // Null is replaced by the default layer value, so the getter never returns null.
                this.dimLayer = value ?? ad.ajm.dkb();
            }
        }

        public double DIMValueScaling
        {
            get
            {
                return this.dimValueScaling;
            }
            set
            {
                this.dimValueScaling = value;
            }
        }

        public int DIMDecimalPlaces
        {
            get
            {
                // A negative value means not set yet; it is filled on first read with 2 for the US
                // system, otherwise 3, and kept from then on.
                if (this.dimDecimalPlaces < 0)
                {
                    if (this.UnitSystem == UnitSystem.USInch)
                        this.dimDecimalPlaces = 2;
                    else
                        this.dimDecimalPlaces = 3;
                }
                return this.dimDecimalPlaces;
            }
            set
            {
                // Setting a negative value makes the next read choose 2 or 3 again from the unit
                // system in force at that time. Values of zero or more are kept as given, with no
                // upper limit.
                this.dimDecimalPlaces = value;
            }
        }

        public int DIMAngularDecimalPlaces
        {
            get
            {
                return this.dimAngularDecimalPlaces;
            }
            set
            {
                // The default is 1, and there is no range check.
                this.dimAngularDecimalPlaces = value;
            }
        }

        public double DIMArrowLength
        {
            get
            {
                return this.dimArrowLength;
            }
            set
            {
                this.dimArrowLength = value;
            }
        }

        public double DIMFirstDimensionSnap
        {
            get
            {
                return this.dimFirstDimensionSnap;
            }
            set
            {
                // The snap distances and scaling values are stored as given, with no range check.
                this.dimFirstDimensionSnap = value;
            }
        }

        public double DIMAdjacentDimensionSnap
        {
            get
            {
                return this.dimAdjacentDimensionSnap;
            }
            set
            {
                this.dimAdjacentDimensionSnap = value;
            }
        }

        public double DIMDimensionScaling
        {
            get
            {
                return this.dimDimensionScaling;
            }
            set
            {
                this.dimDimensionScaling = value;
            }
        }
    }
}
