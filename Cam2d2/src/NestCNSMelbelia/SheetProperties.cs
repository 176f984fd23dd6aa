/*
 * Represents one nesting sheet taken from a drawing, built on an EntitySheet, together with the
 * data shown in a property grid. The main constructor shrinks the sheet geometry by its collar. It
 * also keeps only the obstacle regions that overlap the raw sheet, then fills the display strings.
 * Rectangular sheets with equal size and value can be merged with IsEqual and AddCopy, which
 * collect their positions and nodes. AddSheetToOrder then sends the outline, holes, obstacles,
 * clamp gaps, priority and objective to a CNS order. Changing Collar pushes the new width to every
 * copy and rebuilds the shrunk geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using Cam2d2;

using Turtle;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace NestCNSMelbelia
{
    [TypeConverter(typeof(LTFTypeConverter))]
    public class SheetProperties
    {
        /// <summary>
        /// Parallel to Copies: entry i is the offset of copy i from this sheet's bounding box
        /// corner. The constructor seeds index 0 with (0,0) and this sheet's own node.
        /// </summary>
        public List<Vector2d> Positions = new List<Vector2d>();
        public List<LinkListNode<Entity>> Copies = new List<LinkListNode<Entity>>();

        /// <summary>
        /// Node of the drawing entity; its Data must be an EntitySheet for the main constructor.
        /// </summary>
        public LinkListNode<Entity> n;

        public EntitySheet sheet;
        public Region2d geometry;
        /// <summary>
        /// Obstacle regions paired with a flag; AddSheetToOrder sends a region one way when Second
        /// is true and another way when it is false.
        /// </summary>
        public List<Pair<Region2d,bool>> obstacles;
        /// <summary>
        /// Extents of the collar-reduced geometry, while bborig holds the extents of the raw sheet;
        /// clamp gaps are computed from the difference.
        /// </summary>
        public Extents2d bb;
        public Extents2d bborig;
        public GFXPath path;

        public bool ToRemove;
        public double StripCollar;

        public bool OnDrawing = true;

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Nest priority")]
        [DisplayName("Priority")]
        [TypeConverter(typeof(MyEnumConverter))]
        [DefaultValue(PriorityEnum.None)]
        public PriorityEnum Priority { get; set; } = PriorityEnum.None;

        //specially for sheet stripping (with letter 'K')
        public SheetProperties(int qty, double height)
        {
            // The sheet node stays null here, so Collar reads 0 and members that read sheet or
            // geometry need the other constructor.
            Quantity = qty;
            OnDrawing = false;

            bborig = new Extents2d(0.0, 0.0, 0.0, height);
        }

        /// <summary>
        /// Steps run in order: bborig is needed by FindObstacles, and IsRectangular reads geometry,
        /// obstacles and bb, so these must be set before it.
        /// </summary>
        public SheetProperties(LinkListNode<Entity> n, List<Pair<Region2d,bool>> obst)
        {
            this.n = n;
            sheet = n.Data as EntitySheet;

            bborig = sheet.Geometry.Extents;

            geometry = CalcSheetGeometry(sheet);
            obstacles = FindObstacles(obst);

            bb = geometry.Extents;
            Rectangular = IsRectangular();

            bool inch = (CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.USInch);

            // The area is shown in square inches for US inch drawings and in square meters
            // otherwise; width and height use the raw extents, not the shrunk ones.
            Area = Format.AreaToString(CoreAPI.CurrentDrawing, sheet.Geometry.Area, 
                                       4, false, true, inch ? UnitType.SquareInch : UnitType.SquareMeter);
            
            Width = Format.DistToString(CoreAPI.CurrentDrawing, bborig.Width, false, true);
            Height = Format.DistToString(CoreAPI.CurrentDrawing, bborig.Height, false, true);

            Quantity = 1;

            Positions.Add(new Vector2d(0.0, 0.0));
            Copies.Add(n);

            path = sheet.Geometry.ToPath();
        }

        /// <summary>
        /// Keeps only pairs whose extents overlap the raw sheet extents; a null list gives an empty
        /// one, so later Count checks still work.
        /// </summary>
        List<Pair<Region2d,bool>> FindObstacles(List<Pair<Region2d,bool>> obst)
        {
            List<Pair<Region2d, bool>> lst = new List<Pair<Region2d, bool>>();
            if (obst != null)
            {
                foreach (Pair<Region2d, bool> pa in obst)
                {
                    if (bborig.Overlaps(pa.First.Extents)) 
                        lst.Add(pa);
                }
            }
            return lst;
        }

        /// <summary>
        /// True only for one polygon with four edges whose area equals its bounding box and with no
        /// obstacles. A 1000 by 500 rectangle passes, with area 500000 on both sides. A four-edge
        /// trapezoid fails because its area is smaller than its box.
        /// </summary>
        bool IsRectangular()
        {
            if (geometry.Count != 1 || obstacles.Count > 0)
                return false;
            if (geometry[0].EdgeCount == 4 && Calc.Equals(geometry[0].Area, bb.Area))
                return true;
            return false;
        }

        /// <summary>
        /// Shrinks the sheet by its collar: the normalized sheet's CCW outer outlines are offset
        /// inward and unioned, its CW holes grow by the same width, and the holes are added back
        /// as CW polygons.
        /// </summary>
        Region2d CalcSheetGeometry(EntitySheet sh)
        {
            Region2d geom = new Region2d(sh.Geometry);

            double defWidth = sh.CollarWidth;

            OffsetGapType ogt = OffsetGapType.CORNER_RADIUS;
            Region2d reg = new Region2d();
            foreach (Poly2d p in geom.Polys)
            {
                if (p.Direction == Direction.CCW)
                {
                    Region2d reg1 = new Region2d();   
                    // The collar width is negated so that outer outlines move inward.
                    reg1.Add(p.Offset(-defWidth, ogt, 3.0 * Math.Abs(defWidth), true));

                    reg.Polys.AddRange(reg1);
                }
            }
            
            Region2d sheetReg = new Region2d();
            sheetReg.Add(reg);

            reg.Clear();

            // The inward offsets are unioned and pieces of area 1e-6 or less are dropped.
            foreach (Poly2d p in PolyClip2d.Union(sheetReg, false, false))
            {
                if (p.Area > 1e-6)
                    reg.Add(p);
            }

            foreach(Poly2d p in geom.Polys)
            {
                if (p.Direction == Direction.CW)
                {
                    // The hole offset is flattened with 0.1 tolerance before the union.
                    foreach (Poly2d pp in 
                        ClipperBoolean.Union(new Region2d(p.Offset(-defWidth, ogt, 3.0 * Math.Abs(defWidth), true).Flatten(0.1,FlattenMode.ENDPOINT))))
                    {
                        // Only closed CCW pieces from a grown hole are kept, reversed to CW so the
                        // result stores them as holes.
                        if (pp.Closed && pp.Direction == Direction.CCW)
                        {
                            pp.Reverse();
                            reg.Add(pp);
                        }
                    }
                }
            }

            return reg;
        }

        /// <summary>
        /// Widths and heights are compared on the shrunk box with 0.0001 tolerance and values with
        /// 0.01. Two 2000 by 1000 sheets costing 50 and 50.005 count as equal; costs 50 and 51 do
        /// not.
        /// </summary>
        public bool IsEqual(SheetProperties s)
        {
            if (!s.Rectangular || !Rectangular) //not rectangular -> no duplicity
                return false;
            if (!Calc.Equals(s.sheet.GetSheetValue(null, null), sheet.GetSheetValue(null, null),0.01)) //different price
                return false;
            if (Calc.Equals(s.bb.Width, bb.Width, 0.0001) && //same sheet width and height
                Calc.Equals(s.bb.Height, bb.Height, 0.0001))
                return true;

            return false;
        }

        public void AddCopy(SheetProperties s)
        {            
            // Stores where the other sheet and each of its copies lie relative to this one.
            Vector2d offset = new Vector2d(bb.BottomLeft, s.bb.BottomLeft);
            for (int i = 0; i < s.Positions.Count; i++)
            {
                Positions.Add(offset + s.Positions[i]);
                Copies.Add(s.Copies[i]);
            }
            // The quantities add, so merging a sheet of quantity 2 into one of 1 gives 3.
            Quantity += s.Quantity;
        }

        public override string ToString()
        {
            return sheet.Name + "|" + Quantity;
        }

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Number of copies")]
        [DisplayName("Quantity")]
        public int Quantity { get; set; }

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Sheet value")]
        [DisplayName("Cost")]
        [TypeConverter(typeof(CostConverter))]
        public double Cost
        {
            get
            {
                return sheet.GetSheetValue(null, null);
            }
            set
            {
                // Setting a value switches off automatic calculation on the sheet before storing
                // it.
                sheet.CalculateAutomatic = false;
                sheet.SetSheetValue(value);
            }
        }

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Sheet collar")]
        [DisplayName("Collar")]
        [TypeConverter(typeof(DistConverter))]
        public double Collar
        {
            get
            {
                if (sheet == null)
                    return 0.0;
                
                bool inch = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.USInch;
                return UnitConverter.Convert(sheet.CollarWidth,
                                  UnitType.Millimeter, inch ? UnitType.Inch : UnitType.Meter);
            }
            set
            {
                if (sheet != null)
                {
                    bool inch = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.USInch;
                    double mul = UnitConverter.Convert(value,
                                                       inch ? UnitType.Inch : UnitType.Meter,
                                                       UnitType.Millimeter);
                    sheet.CollarWidth = mul;
                    
                    // Negative entries are clamped to zero before the width is shared.
                    if (sheet.CollarWidth < 0.0)
                        sheet.CollarWidth = 0.0;

                    sheet.Uncache();

                    // Copies includes this sheet's own node, so every merged sheet gets the same
                    // collar.
                    foreach (LinkListNode<Entity> n in Copies)
                    {
                        (n.Data as EntitySheet).CollarWidth = sheet.CollarWidth;
                        (n.Data as EntitySheet).Uncache();
                    }

                    // Only geometry and bb are recomputed here; Rectangular and obstacles keep
                    // their earlier values.
                    geometry = CalcSheetGeometry(sheet);
                    bb = geometry.Extents;

                    CoreAPI.Redraw();
                }
            }
        }

        [Browsable(false)]
        [ReadOnly(false)]
        [CustomDescription("Grain direction")]
        [DisplayName("Grain")]
        [TypeConverter(typeof(MyEnumConverter))]
        public GrainEnum Grain { get; set; }

        [Browsable(true)]
        [ReadOnly(true)]
        [CustomDescription("Rectangular sheet")]
        [DisplayName("Rectangular")]
        [TypeConverter(typeof(YesNoConverter))]
        public bool Rectangular { get; set; }

        [Browsable(true)]
        [ReadOnly(true)]
        [CustomDescription("Sheet area")]
        [DisplayName("Area")]
        public string Area { get; set; }

        [Browsable(true)]
        [ReadOnly(true)]
        [CustomDescription("Sheet width X")]
        [DisplayName("Width")]
        public string Width { get; set; }

        [Browsable(true)]
        [ReadOnly(true)]
        [CustomDescription("Sheet height Y")]
        [DisplayName("Height")]
        public string Height { get; set; }

        [Browsable(true)]
        [ReadOnly(true)]
        [CustomDescription("Sheet has allready nested parts or forbidden areas")]
        [DisplayName("Obstacles")]
        [TypeConverter(typeof(YesNoConverter))]
        public bool HasObstacles { get { return obstacles.Count > 0; } }

        [Browsable(true)]
        [ReadOnly(true)]
        [CustomDescription("Info")]
        [DisplayName("Info")]
        public string Info { get { return sheet.Info; } }

        [Browsable(true)]
        [ReadOnly(true)]
        [CustomDescription("Storage")]
        [DisplayName("Storage")]
        public string Storage { get { return sheet.Storage; } }

        [Browsable(true)]
        [ReadOnly(true)]
        [CustomDescription("Reference")]
        [DisplayName("Reference")]
        public string Reference { get { return sheet.Reference; } }

        /// <summary>
        /// pos and sorder drive the priority, off is the offset applied to obstacles sent as copied
        /// parts, and autodir picks the objective from the sheet's shape.
        /// </summary>
        internal CNS.Sheet AddSheetToOrder(CNS.Order order, int pos, int sorder, double off,
                                           bool autodir)
        {
            Material2 mat;
            Machine2 mac;
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            Region2d reg = new Region2d(geometry);
            

            // The first polygon of the shrunk geometry becomes the sheet outline, added with this
            // sheet's Quantity.
            CNS.Sheet sh = CNS.AddNonRectangularSheet(order, Quantity, reg[0].ToElements());
            //set clamps
            if (sheet.UseClampZones && mac.UseClamps)
            {
                double Left, Right, Bottom, Top;
                sheet.GetClamps(out Left, out Right, out Bottom, out Top);
                //calculate uniform clamps
                double diffLeft = Left - (bb.Left - bborig.Left);
                double diffRight = Right - (bborig.Right - bb.Right);
                double diffBottom = Bottom - (bb.Bottom - bborig.Bottom);
                double diffTop = Top - (bborig.Top - bb.Top);
                CNS.SetSheetGaps(sh, Math.Max(0.0,diffLeft), Math.Max(0.0,diffRight), 
                    Math.Max(0.0,diffBottom), Math.Max(0.0,diffTop));
            }
            
            // Starts at 1 because index 0 is the outline; CCW polygons are extra outlines, CW ones
            // are holes passed as defects.
            for (int i = 1; i < reg.Count; i++)
            {
                // Closed polygons with area below 1e-6 are skipped.
                if (reg[i].Closed && !(reg[i].Area < 1.0e-6))
                {
                    if (reg[i].Direction == Direction.CCW)
                        CNS.AddExternalPolygonBoundaryToSheet(sh, Util.ToPoints(reg[i]));
                    else
                        CNS.AddDefectToSheet(sh, reg[i].ToElements());
                }
            }

            foreach (Pair<Region2d, bool> par in obstacles)
            {
                if (par.Second)//copy parts
                {
                    // Closed CCW outlines are offset by off and added as defects. CW holes inside
                    // them are offset too and added back as usable boundaries when their area
                    // exceeds 0.1. Open paths are swelled by 0.1 into defects.
                    foreach (Poly2d p in new Region2d(par.First))
                    {
                        if (p.EdgeCount < 1)
                            continue;
                        if (p.Closed)
                        {
                            if (p.Direction == Direction.CCW)
                            {
                                foreach (Poly2d po in p.OffsetUnion(off,OffsetGapType.CORNER_RADIUS,0.0))
                                {
                                    CNS.AddDefectToSheet(sh, po.ToElements());
                                }
                            }
                            else
                            {
                                foreach (Poly2d pol in p.OffsetUnion(off,OffsetGapType.CORNER_RADIUS,0.0))
                                {
                                    if (pol.Area > 0.1)
                                        CNS.AddExternalPolygonBoundaryToSheet(sh, Util.ToPoints(pol));
                                }
                            }
                        }
                        else
                        {
                            CNS.AddDefectToSheet(sh, p.Swell(0.1).ToElements());
                        }
                    }
                }
                else//true obstacles - we add all parts (including inner parts)
                {
                    // Every polygon is added without offset: closed CCW ones as defects and closed
                    // CW ones as boundaries. Open ones are swelled by 0.1, set to CW and added as
                    // defects.
                    for (int i = 0; i < par.First.Count; i++)
                    {
                        if (par.First[i].Closed)
                        {
                            Poly2d p = new Poly2d(par.First[i]);
                            if (p.Direction == Direction.CCW)
                                CNS.AddDefectToSheet(sh, p.ToElements());
                            else
                            {
                                CNS.AddExternalPolygonBoundaryToSheet(sh,Util.ToPoints(p));
                            }
                        }
                        else
                        {
                            Poly2d p = par.First[i].Swell(0.1);
                            p.Direction = Direction.CW;
                            CNS.AddDefectToSheet(sh,p.ToElements()); 
                        }
                    }
                }
            }


            // sorder 0 uses the Priority enum value and 1 uses the list position plus one; any
            // other value sets no priority.
            if (sorder == 0)
                CNS.SetSheetPriority(sh, (int)Priority);
            else if (sorder == 1)
                CNS.SetSheetPriority(sh, pos + 1);
            // A sheet at least as wide as it is tall minimizes X first, so a square sheet also
            // gets MinimizeXThenY.
            if (autodir)
                if (bb.Width >= bb.Height)
                    CNS.SetSpecificSheetObjective(sh, CNS.Objective.MinimizeXThenY);
                else
                    CNS.SetSpecificSheetObjective(sh, CNS.Objective.MinimizeYThenX);
            return sh;
        }    
    }
}
