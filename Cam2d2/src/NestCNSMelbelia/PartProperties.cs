/*
 * Builds the nesting input for one drawing part. PartProperties takes a linked drawing entity and
 * derives its collision outline, its extra open paths and its display path. It also holds the nest
 * settings that a property grid edits. AddPartToOrder later turns that state into CNS calls, with
 * Util converting polys into CNS element and point arrays. RowComparer sorts grid rows whose first
 * cell holds a PartProperties, using the numeric _Area, _Width and _Height fields instead of the
 * formatted strings, and MyEnumConverter shows enum values through their translated descriptions.
 */
using System;
using System.Text;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;

using DALVEREX;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using Cam2d2;
using System.Windows;
using System.Collections.Concurrent;
using TXTextControl;
using Turtle;
using System.Xml.Linq;
using TXTextControl.Document;
using System.Text.RegularExpressions;

namespace NestCNSMelbelia
{
    /// <summary>
    /// Compares two DataGridViewRow objects by the PartProperties in their first cell. type selects
    /// the key: 0 is the name as text, 1 is the name as an integer when both parse, 2 is area, 4 is
    /// width, 5 is height, and any other value, 3 included, is quantity.
    /// </summary>
    class RowComparer : IComparer
    {
        private int type;
        public RowComparer(System.Windows.Forms.SortOrder sortOrder, int type)
        {
            this.type = type;

            // SortOrder.None leaves the modifier as it was, so the previous direction carries
            // over.
            if (sortOrder == SortOrder.Descending)
                sortOrderModifier = -1;
            else if (sortOrder == SortOrder.Ascending)
                sortOrderModifier = 1;
        }

        /// <summary>
        /// Static, so every RowComparer shares it and the latest constructed comparer sets it.
        /// Multiplying each result by -1 reverses the order: the 1 from comparing 5 to 3 becomes -1
        /// in descending mode.
        /// </summary>
        private static int sortOrderModifier = 1;

        public int Compare(object x, object y)
        {
            DataGridViewRow rowA = (DataGridViewRow)x;
            DataGridViewRow rowB = (DataGridViewRow)y;


            PartProperties pp1 = rowA.Cells[0].Value as PartProperties;
            PartProperties pp2 = rowB.Cells[0].Value as PartProperties;

            if (type == 0)
            {
                return pp1.pdef.Name.CompareTo(pp2.pdef.Name) * sortOrderModifier;
            }
            else if(type == 1)
            {
                // Numeric names compare by value, so "9" comes before "10". If either name fails
                // to parse, both fall back to text comparison, where "10" sorts before "9".
                bool firstIsNumber = int.TryParse(pp1.pdef.Name, out int a);
                bool secondIsNumber = int.TryParse(pp2.pdef.Name, out int b);

                if (firstIsNumber && secondIsNumber)
                    return a.CompareTo(b) * sortOrderModifier;
                else
                    return pp1.pdef.Name.CompareTo(pp2.pdef.Name) * sortOrderModifier;
                    
            }
            else if( type == 2)
            {
                return pp1._Area.CompareTo(pp2._Area) * sortOrderModifier;
            }
            else if( type == 4)
            {
                return pp1._Width.CompareTo(pp2._Width) * sortOrderModifier;
            }
            else if (type == 5)
            {
                return pp1._Height.CompareTo(pp2._Height) * sortOrderModifier;
            }
            else
            {
                return pp1.Quantity.CompareTo(pp2.Quantity) * sortOrderModifier;
            }
        }
    }


    static class Util
    {
        /// <summary>
        /// Emits the first node with zero deflection, then one element per edge holding the edge's
        /// end point and its left deflection. A poly with 4 edges therefore yields 5 elements, and
        /// arcs keep their bulge instead of being split into segments.
        /// </summary>
        public static CNS.Element[] ToElements(this Poly2d pl)
        {
            List<CNS.Element> el = new List<CNS.Element>();

            el.Add(new CNS.Element { x = pl[0].X, y = pl[0].Y, left_deflection = 0 });

            for (int i = 0; i < pl.EdgeCount; i++)
            {
                Arc2d arc = pl.Arc(i);
                el.Add(new CNS.Element { x = arc.End.X, y = arc.End.Y, left_deflection = arc.LeftDeflection });
            }

            return el.ToArray();
        }

        public static CNS.Point[] ToPoints(Poly2d pl)
        {
            // Flattens arcs into chords within a 0.01 tolerance first, since CNS.Point carries no
            // deflection. The output holds one point per node of the flattened poly.
            pl = pl.Flatten(0.01, FlattenMode.ArcChord);
            List<CNS.Point> arr = new List<CNS.Point>();
            for (int i = 0; i < pl.NodeCount; i++)
                arr.Add(new CNS.Point { x = pl[i].X, y = pl[i].Y });
            return arr.ToArray();
        }
    }

    /// <summary>
    /// Lets a property grid show enum values by the translated text of their Description attribute
    /// and parse that text back, falling back to the plain member name.
    /// </summary>
    class MyEnumConverter : EnumConverter
    {
        private System.Type _enumType;

        public MyEnumConverter(System.Type type)
            : base(type)
        {
            _enumType = type;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destType)
        {
            return destType == typeof(string);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destType)
        {
            // A null value shows as an empty string.
            if (value == null) return "";
            FieldInfo fi = _enumType.GetField(System.Enum.GetName(_enumType, value));
            DescriptionAttribute dna =
                (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));

            if (dna != null)
                return Translator.GetString(dna.Description);
            else
                return value.ToString();
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type srcType)
        {
            return srcType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Scans every field of the enum and returns the first whose translated description
            // equals the typed text exactly. Matching depends on the current translation, so text
            // entered in another language falls through to the line below.
            foreach (FieldInfo fi in _enumType.GetFields())
            {
                DescriptionAttribute dna =
                    (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));
                if ((dna != null) && ((string)value == Translator.GetString(dna.Description)))
                    return System.Enum.Parse(_enumType, fi.Name);
            }
            // Reached when no description matches. Enum.Parse then accepts the member name itself
            // and throws ArgumentException for unknown text.
            return System.Enum.Parse(_enumType, (string)value);
        }
    }

    /// <summary>
    /// Holds one part's nest state. geometry is the collision outline sent to CNS, and other holds
    /// the open paths and void cuttings. geometry2 and path hold the display outline with leads,
    /// and geometrycc holds the normalized original outline placed by the part matrix. The
    /// underscored numeric fields back the formatted Area, Width and Height strings.
    /// </summary>
    [TypeConverter(typeof(LTFTypeConverter))]
    public class PartProperties
    {
        public LinkListNode<Entity> partnode;
        public PartDef pdef;
        public Region2d geometry;
        public Region2d other;
        public Region2d geometry2;
        public Region2d geometrycc;
        public CNS.Part cnspart;
        public GFXPath path;
        public int QuantityOnSheets; // Quantity currently placed
        public GroupAssembly Group;

        public double _Area;
        public double _Width;
        public double _Height;
        /// <summary>
        /// Cleared for non-part entities and void parts. InitPP normalizes geometry2 only while it
        /// is set.
        /// </summary>
        public bool FillPath = true;

        public List<LinkListNode<Entity>> AttachedObjects = new List<LinkListNode<Entity>>();

        public bool OnDrawing = true;

        /// <summary>
        /// Copies another instance. partnode, pdef and path stay the same references, each region
        /// is passed to a new Region2d, and the settings are copied through their properties.
        /// cnspart and Group are not carried over and AttachedObjects starts as a new empty list,
        /// so cnspart stays null until AddPartToOrder runs.
        /// </summary>
        public PartProperties(PartProperties pp)
        {
            OnDrawing = pp.OnDrawing;
            partnode = pp.partnode;
            pdef = pp.pdef;
            FillPath = pp.FillPath;
            geometry = new Region2d(pp.geometry);
            geometry2 = new Region2d(pp.geometry2);
            other = new Region2d(pp.other);
            geometrycc = new Region2d(pp.geometrycc);
            path = pp.path;
            QuantityOnSheets = pp.QuantityOnSheets;
            this.Quantity = pp.Quantity;
            this.Filler = pp.Filler;
           
            // Assigning through the RotationStep setter also updates the grid visibility of
            // UserRotation.
            this.RotationStep = pp.RotationStep;
            this.UserRotation = pp.UserRotation;
            this.Flip = pp.Flip;
            this.ForceFlip = pp.ForceFlip;
            this.Priority = pp.Priority;
            this.Color = pp.Color;
            this.CommonCut = pp.CommonCut;
            this.UseHoles = pp.UseHoles;
            this.Area = pp.Area;
            this.Width = pp.Width;
            this.Height = pp.Height;
            _Area = pp._Area;
            _Width = pp._Width;
            _Height = pp._Height;
        }

        public PartProperties(LinkListNode<Entity> n, int qty, Color c)
        {
            InitPP(n, qty, c);
        }

        /// <summary>
        /// Takes the remaining count: with pdef.Quantity 10 and 4 already placed on sheets,
        /// Quantity becomes 6. With 12 placed it is clamped to 0 rather than going negative.
        /// </summary>
        public PartProperties(LinkListNode<Entity> n, Color c, int qtyonsheets)
        {
            QuantityOnSheets = qtyonsheets;
            partnode = n;
            if (partnode.Data is EntityPart)
                pdef = (partnode.Data as EntityPart).Part.Part;
            else
            {
                FillPath = false;
                pdef = new PartDef();
            }

            // The pdef lookup above must run before this line, since the remaining count needs
            // pdef.Quantity. InitPP then repeats the lookup and assigns the same Quantity again.
            Quantity = Math.Max(0, pdef.Quantity - qtyonsheets);

            InitPP(n, Quantity, c);
        }

        #region nest

        /// <summary>
        /// Builds all geometry from the entity first, then copies the nest settings from pdef and
        /// formats the size strings. Order matters: FirstCCW and the fallback must finish before
        /// the extents are read, because Width and Height come from the final geometry.
        /// </summary>
        private void InitPP(LinkListNode<Entity> n, int qty, Color c)
        {
            partnode = n;
            if (partnode.Data is EntityPart)
                pdef = (partnode.Data as EntityPart).Part.Part;
            else
            {
                FillPath = false;
                pdef = new PartDef();
            }
            other = new Region2d();
            geometry = new Region2d();
            if (n.Data is EntityPart)
            {
                // A void part gets no collision outline. Its cutting goes into other, and the
                // fallback below may turn it into geometry.
                if (pdef.VoidPart)
                {
                    other.Add((partnode.Data as EntityPart).GetCutting());
                    FillPath = false;
                }
                else
                    geometry = new Region2d((partnode.Data as EntityPart).CollisionGeometry(false, true, true, false));
                // Each OtherObjects poly is transformed by the part's matrix, the same placement
                // later applied to geometry2, before joining other.
                foreach (var v in pdef.OtherObjects)
                {
                    var pl2 = new Poly2d(v.ToPoly());
                    pl2.Transform((partnode.Data as EntityPart).Matrix);
                    other.Add(pl2);
                }
            }
            else
                CalcGeometry(partnode);

            geometry.RemoveEmptyPolys();
            // AddPartToOrder sends geom[0] as the main part outline, so the largest
            // counter-clockwise loop must sit first.
            FirstCCW(geometry);


            // With no closed outline, the first path in other is swelled by 0.1, set
            // counter-clockwise and unioned to form a thin closed outline, so CNS still receives a
            // part. That path is removed from other so it is not sent twice.
            if (geometry.Count <= 0 && other.Count > 0)
            {
                var pl = other[0];
                other.Polys.RemoveAt(0);

                pl = pl.Swell(0.1);
                pl.Direction = Direction.CCW;
                geometry.Add(pl.Union());
            }

            // Extents are taken after the fallback, so a part built from a swelled path reports
            // the swelled size.
            Extents2d ext = geometry.Extents;

            Quantity = qty;
            RotationStep = pdef.Rot;
            Filler = pdef.Filler;
            ForceFlip = pdef.Mirror;
            Priority = pdef.Priority;
            UseHoles = pdef.UseHoles;
            CommonCut = pdef.CommonCut;
            
            // Area uses square inches when the drawing is in US inches and square millimetres
            // otherwise; Width and Height pass no unit type.
            bool inch = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.USInch;
            // Area comes from pdef.Original, while _Width and _Height come from the collision
            // outline's extents.
            _Area = pdef.Original.Area;
            this.Area = Format.AreaToString(CoreAPI.CurrentDrawing, _Area, 4, false, true, inch ? UnitType.SquareInch : UnitType.SquareMillimeter);
            this.Width = Format.DistToString(CoreAPI.CurrentDrawing, ext.Width, false, true);
            this.Height = Format.DistToString(CoreAPI.CurrentDrawing, ext.Height, false, true);
            _Width = ext.Width;
            _Height = ext.Height;
            this.Color = c;

            // geometry2 feeds the drawn path. A void part reuses its collision outline, and other
            // parts use the original outline, normalized only when FillPath is set.
            if (pdef.VoidPart)
                geometry2 = new Region2d(geometry);
            else
            {
                geometry2 = new Region2d(pdef.Original);                

                if (FillPath)
                    geometry2.Normalize();
            }

            // Only part entities are moved by their matrix and get leads added. For other entities
            // geometry2 comes from the pdef.Original that CalcGeometry built from the entity's own
            // region, with no further matrix.
            if (partnode.Data is EntityPart)
            {
                geometry2.Transform((partnode.Data as EntityPart).Matrix);
                geometry2.Add((partnode.Data as EntityPart).GetLeads());
            }

            path = DirectDrawUtil.ToPath(geometry2);

            // geometrycc stays empty for void parts and non-part entities.
            geometrycc = new Region2d();
            if (partnode.Data is EntityPart && !pdef.VoidPart)
            {
                geometrycc = new Region2d(pdef.Original);
                geometrycc.Normalize();
                geometrycc.Transform((partnode.Data as EntityPart).Matrix);
            }
        }

        /// <summary>
        /// Collects regions from a non-part entity, expanding block inserts recursively from an
        /// identity matrix, then splits closed loops into geometry and open paths into other.
        /// pdef.Original records the closed loops before clean-up.
        /// </summary>
        private void CalcGeometry(LinkListNode<Entity> n)
        {
            geometry = new Region2d();
            other = new Region2d();
            Region2d r = new Region2d();
            if (n.Data is EntityInsert)
                CalcGeometry(r, other, n.Data as EntityInsert, new Matrix2d());
            else
                r = n.Data.ToRegion();

            foreach (var p in r)
            {
                if (p.Closed)
                    geometry.Add(p);
                else
                    other.Add(p);
            }
            pdef.Original = new Region2d(geometry);

            Region2d original = new Region2d(geometry);
            geometry.Normalize();

            // If Normalize changes the loop count, the normalized set is dropped and the raw loops
            // are kept, so the loop count stays as drawn.
            if (geometry.Count != original.Count)
                geometry = original;

            // The outline is flattened to chords within 0.01 and merged by a Clipper union, so
            // overlapping loops become one. It is then refitted to arcs within 0.02 and cleared of
            // empty polys.
            geometry = ClipperBoolean.Union(geometry.Flatten(0.01, FlattenMode.ArcChord));
            geometry = geometry.ArcFit(0.02);
            geometry.RemoveEmptyPolys();

            // Same fallback as in InitPP, but here pdef.Original is also replaced, so the area and
            // display outline follow the swelled path.
            if (geometry.Count <= 0 && other.Count > 0)
            {
                var pl = other[0];
                other.Polys.RemoveAt(0);

                pl = pl.Swell(0.1);
                pl.Direction = Direction.CCW;
                geometry.Add(pl.Union());
                pdef.Original = new Region2d(geometry);
            }
        }

        /// <summary>
        /// Walks a block's entities. m2 combines the insert's matrix with the accumulated parent
        /// matrix m and is passed down to nested inserts, so each level adds its own placement.
        /// Part collision outlines go to reg; void-part cuttings, leads and other objects go to
        /// other. All remaining entities go to reg, where the caller later separates open from
        /// closed.
        /// </summary>
        private void CalcGeometry(Region2d reg, Region2d other, EntityInsert e, Matrix2d m)
        {
            Matrix2d m2 = e.Matrix * m;
            foreach (Entity fc in e.ReferencedBlock.Data.Entities)
            {
                if (fc is EntityInsert)
                {
                    var ein = fc as EntityInsert;
                    CalcGeometry(reg, other, ein, m2);
                }
                else if (fc is EntityPart)
                {
                    var rg = new Region2d();
                    var rg2 = new Region2d();
                    var ep = fc as EntityPart;
                    if (ep.Part.Part.VoidPart) // Void
                    {
                        rg2.Add(ep.GetCutting());
                        rg2.Add(ep.GetLeads());
                    }
                    else
                        rg.Add(new Region2d(ep.CollisionGeometry(true, true, true, false)));

                    foreach (var v in ep.Part.Part.OtherObjects)
                    {
                        var pl2 = new Poly2d(v.ToPoly());
                        // The object is first placed by the part's own matrix, then rg2 as a whole
                        // takes m2 below.
                        pl2.Transform(ep.Matrix);
                        rg2.Add(pl2);
                    }

                    rg.Transform(m2);
                    rg2.Transform(m2);
                    reg.Add(rg);
                    other.Add(rg2);
                }
                else
                {
                    var rg = fc.ToRegion();
                    rg.Transform(m2);


                    reg.Add(rg);
                }
            }
        }

        /// <summary>
        /// Moves the largest closed counter-clockwise loop to index 0 by swapping it with the
        /// current first entry. For areas [5 CW, 100 CCW, 20 CCW], idx becomes 1 and the list
        /// becomes [100, 5, 20].
        /// </summary>
        private void FirstCCW(Region2d r)
        {
            if (r.Polys.Count <= 1) return;

            int idx = -1;
            double area = 0;

            for (int i = 0; i < r.Polys.Count; i++)
            {
                var pl = r.Polys[i];
                if (pl.Closed)
                {
                    double ar = pl.Area;

                    if (ar > area && pl.Direction == Direction.CCW)
                    {
                        area = ar;
                        idx = i;
                    }
                }
            }

            // idx -1 means no closed CCW loop with positive area; idx 0 means the largest is
            // already first.
            if (idx < 1) return;

            var p = r.Polys[0];
            r.Polys[0] = r.Polys[idx];
            r.Polys[idx] = p;
        }

        /// <summary>
        /// Registers this part with a CNS order. geom[0] becomes the part and later loops become
        /// extra boundaries, holes or open paths. Filler count, priority, mirror and rotation
        /// permissions and common-cut mode are then set. Requires geometry to hold at least one
        /// poly; cnspart keeps the handle returned by CNS.AddPart.
        /// </summary>
        public void AddPartToOrder(CNS.Order order, bool rot = false, MirrorPartEnum mirror = MirrorPartEnum.byPart)
        {
            int qty = Quantity;

            // A part with no quantity and no filler is skipped, leaving cnspart as it was. With
            // quantity 0 and filler 3 it is still added.
            if (qty <= 0 && Filler <= 0) return;

            Region2d geom = geometry;
            Region2d oth = other;

            // Copies are rotated a quarter turn so the stored geometry and other stay unrotated
            // for later calls.
            if (rot)
            {
                geom = new Region2d(geometry);
                oth = new Region2d(other);
                geom.Rotate(Math.PI / 2);
                oth.Rotate(Math.PI / 2);
            }

            cnspart = CNS.AddPart(order, qty, Util.ToElements(geom[0]));

            // From index 1 on, closed CCW loops add further outer boundaries and closed CW loops
            // add holes only when UseHoles is set. Open paths are sent with their first node as
            // start point and 0.1 as the last argument, against 0.00001 for the paths from other
            // below.
            for (int i = 1; i < geom.Count; i++)
            {
                if (geom[i].Closed)
                {
                    if (geom[i].Direction == Direction.CCW)
                        CNS.AddExternalBoundaryToPart(cnspart, Util.ToElements(geom[i]));
                    else if (UseHoles)
                        CNS.AddHoleToPart(cnspart, Util.ToElements(geom[i]));
                }
                else
                    CNS.AddOpenCuttingPathToPart(cnspart, new CNS.Point { x = geom[i][0].X, y = geom[i][0].Y }, Util.ToElements(geom[i]), 0.1);
            }

            // Each path in other goes in as an open cutting path starting at its first node.
            foreach (var p in oth)
                CNS.AddOpenCuttingPathToPart(cnspart, new CNS.Point { x = p[0].X, y = p[0].Y }, Util.ToElements(p), 0.00001);


            // Filler is sent as the optional quantity, and the priority as its enum's integer
            // value.
            CNS.AddOptionalQuantityToPart(cnspart, Filler);
            CNS.SetPartPriority(cnspart, (int)Priority);

            // byPart keeps the part's own Flip, while No and Yes override it for this call only.
            bool flip = Flip;
            if (mirror == MirrorPartEnum.No)
                flip = false;
            else if (mirror == MirrorPartEnum.Yes)
                flip = true;

            // For parts where Is3D5X holds, both mirroring options are switched off. ForceFlip is
            // cleared on this object itself, so it stays false afterwards.
            if (pdef.Is3D5X())
            {
                flip = false;
                ForceFlip = false;
            }

            // With ForceFlip, each allowed angle is listed as its own range through
            // AddPartSpecificAuthorizations with mirroring on; R90, for example, gives 0, 90, 180
            // and 270. Without it, one SetPartAuthorizations call carries flip, whether rotation
            // is allowed, and the step. Auto passes step 0 with rotation on, and None passes
            // rotation off.
            if(RotationStep == RotSteps.Auto)
            {
                if (ForceFlip)
                    CNS.AddPartSpecificAuthorizations(cnspart, true, 0, 360);
                else
                    CNS.SetPartAuthorizations(cnspart, flip, true, 0);
            }
            else if(RotationStep == RotSteps.None)
            {
                if (ForceFlip)
                    CNS.AddPartSpecificAuthorizations(cnspart, true, 0, 0);
                else
                    CNS.SetPartAuthorizations(cnspart, flip, false, 0);
            }
            else if(RotationStep == RotSteps.R180)
            {
                if (ForceFlip)
                {
                    CNS.AddPartSpecificAuthorizations(cnspart, true, 0, 0);
                    CNS.AddPartSpecificAuthorizations(cnspart, true, 180, 180);
                }
                else
                    CNS.SetPartAuthorizations(cnspart, flip, true, 180);
            }
            else if(RotationStep == RotSteps.R90)
            {
                if (ForceFlip)
                {
                    CNS.AddPartSpecificAuthorizations(cnspart, true, 0, 0);
                    CNS.AddPartSpecificAuthorizations(cnspart, true, 90, 90);
                    CNS.AddPartSpecificAuthorizations(cnspart, true, 180, 180);
                    CNS.AddPartSpecificAuthorizations(cnspart, true, 270, 270);
                }
                else
                    CNS.SetPartAuthorizations(cnspart, flip, true, 90);
            }
            else if (RotationStep == RotSteps.R45)
            {
                if (ForceFlip)
                {
                    CNS.AddPartSpecificAuthorizations(cnspart, true, 0, 0);
                    CNS.AddPartSpecificAuthorizations(cnspart, true, 45, 45);
                    CNS.AddPartSpecificAuthorizations(cnspart, true, 90, 90);
                    CNS.AddPartSpecificAuthorizations(cnspart, true, 135, 135);
                    CNS.AddPartSpecificAuthorizations(cnspart, true, 180, 180);
                    CNS.AddPartSpecificAuthorizations(cnspart, true, 225, 225);
                    CNS.AddPartSpecificAuthorizations(cnspart, true, 270, 270);
                    CNS.AddPartSpecificAuthorizations(cnspart, true, 315, 315);
                }
                else
                    CNS.SetPartAuthorizations(cnspart, flip, true, 45);
            }
            else if(RotationStep == RotSteps.RUser)
            {
                // Angles are split on spaces and parsed with the invariant culture and no
                // thousands separators. So "0 90 -45.5" gives three angles, while "1,5" or "abc"
                // count as malformed. Valid angles are still added and one message is shown after
                // the loop; an empty string adds no rotation.
                string[] rotations = UserRotation.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                bool malformed = false;
                foreach(string sangle in rotations)
                {
                    if (Double.TryParse(sangle, NumberStyles.Number & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double angle))
                    {
                        if(!ForceFlip)
                            CNS.AddPartSpecificAuthorizations(cnspart, flip, angle, angle);
                        else
                            CNS.AddPartSpecificAuthorizations(cnspart, true, angle, angle);
                    }
                    else
                        malformed = true;
                }

                if (malformed)
                    System.Windows.Forms.MessageBox.Show("Malformed rotations");
            }


            CNS.SetPartCommonCutMode(cnspart, CommonCut);
        }
        #endregion

        /// <summary>
        /// Returns the part definition's name, the same text RowComparer compares for types 0 and
        /// 1.
        /// </summary>
        public override string ToString()
        {
            return pdef.Name;
        }

        #region NestProperties

        /// <summary>
        /// Set by the constructors; AddPartToOrder passes it to CNS.AddPart as the count to nest.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Part quantity.")]
        [DisplayName("Quantity")]
        public int Quantity { get; set; }

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Number of filler parts.")]
        [DisplayName("Filler")]
        public int Filler { get; set; }

        /// <summary>
        /// Space-separated angle list, used only when RotationStep is RUser. The RotationStep
        /// setter toggles its grid visibility.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("User defined rotations")]
        [DisplayName("Rotations")]
        [DefaultValue("0")]
        public string UserRotation { get; set; } = "0";



        /// <summary>
        /// Starts at Auto; InitPP replaces it with pdef.Rot through the setter.
        /// </summary>
        RotSteps rotationstep = RotSteps.Auto;
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Rotation step authorization.")]
        [DisplayName("Rotation step")]
        [TypeConverter(typeof(MyEnumConverter))]
        public RotSteps RotationStep
        {
            get { return rotationstep; }
            set
            {
                rotationstep = value;

                // Changes the private field of the UserRotation Browsable attribute so the field
                // is shown only for RUser. That attribute instance comes from the type, so the
                // change applies to every PartProperties. RefreshProperties.All makes the grid
                // read it again. The field is "browsable" in .NET Framework and the property's
                // backing field in Mono.
                BrowsableAttribute attribute = (BrowsableAttribute)TypeDescriptor.GetProperties(GetType())[nameof(UserRotation)].Attributes[typeof(BrowsableAttribute)];
                FieldInfo fieldToChange = attribute.GetType().GetField("browsable", BindingFlags.NonPublic | BindingFlags.Instance) ?? attribute.GetType().GetField("<Browsable>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance);
                fieldToChange.SetValue(attribute, rotationstep == RotSteps.RUser);
            }
        }

        /// <summary>
        /// Read only when AddPartToOrder is called with MirrorPartEnum.byPart, and ignored while
        /// ForceFlip is set.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Allow part to be mirrored/flipped.")]
        [TypeConverter(typeof(YesNoConverter))]
        [DisplayName("Allow mirror")]
        [DefaultValue(false)]
        public bool Flip { get; set; }


        /// <summary>
        /// Makes every rotation authorization pass mirroring as true instead of the flip value.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Force mirrored part")]
        [TypeConverter(typeof(YesNoConverter))]
        [DisplayName("Force mirror")]
        [DefaultValue(false)]
        public bool ForceFlip { get; set; }

        /// <summary>
        /// Sent to CNS.SetPartPriority as its integer value.
        /// </summary>
        PriorityEnum priority = PriorityEnum.None;
        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Nest priority.")]
        [DisplayName("Priority")]
        [TypeConverter(typeof(MyEnumConverter))]
        [DefaultValue(PriorityEnum.None)]
        public PriorityEnum Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Display color of part.")]
        [DisplayName("Color")]
        public Color Color { get; set; }

        /// <summary>
        /// When false, clockwise loops are left out of the CNS part entirely.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Allow other parts to be nested inside holes of this part.")]
        [DisplayName("Use holes")]
        [DefaultValue(true)]
        [TypeConverter(typeof(YesNoConverter))]
        public bool UseHoles { get; set; } = true;

        [Browsable(true)]
        [ReadOnly(false)]
        [CustomDescription("Use common cutlines.")]
        [DisplayName("Common cut")]
        [DefaultValue(true)]
        [TypeConverter(typeof(YesNoConverter))]
        public bool CommonCut { get; set; }

        /// <summary>
        /// Area, Width and Height are formatted display strings set by InitPP; sorting uses _Area,
        /// _Width and _Height instead.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(true)]
        [CustomDescription("Part area.")]
        [DisplayName("Area")]
        public string Area { get; set; }

        [Browsable(true)]
        [ReadOnly(true)]
        [CustomDescription("Part width X.")]
        [DisplayName("Width")]
        public string Width { get; set; }

        [Browsable(true)]
        [ReadOnly(true)]
        [CustomDescription("Part height Y.")]
        [DisplayName("Height")]
        public string Height { get; set; }

        #endregion
    }
}
