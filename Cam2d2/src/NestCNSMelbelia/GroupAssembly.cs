/*
 * Models a named group of parts, each with a count per group, that is nested as one unit with its
 * own group quantity and display color. AddGroupToOrder turns the group into one assembly group on
 * an order. For each part it sends the outline, extra boundaries, holes, open cutting paths, the
 * mirror setting and the allowed rotations. It also fills the caller's dictionary so each created
 * part handle can be traced back to a per-order copy of its PartProperties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.Genamo;
using System.Drawing;

namespace NestCNSMelbelia
{
    public class GroupAssembly
    {
        public string Name { get; set; }
        public int Quantity { get; set; }
        public Color color { get; set; }
        /// <summary>
        /// Each pair holds a part definition (First) and how many of it one group contains
        /// (Second).
        /// </summary>
        public List<Pair<PartProperties,int>> Parts { get; set; }
        /// <summary>
        /// Sums the per-group counts, so an empty list gives 0 and a group of 2 A and 3 B gives 5.
        /// </summary>
        public int NrOfParts
        {
            get
            {
                int n = 0;
                foreach (Pair<PartProperties,int> pair in Parts)
                {
                    n += pair.Second;
                }
                return n;
            }
        }
        
        public GroupAssembly(string name, int qty, Color c)
        {
            Name = name;
            Quantity = qty;
            color = c;
            Parts = new List<Pair<PartProperties,int>>();
        }

        public override string ToString()
        {
            return Name; 
        }

        /// <summary>
        /// Returns the count of the first pair whose part compares equal with ==, or 0 when the
        /// part is not in the group.
        /// </summary>
        internal int PartQty(PartProperties pp)
        {
            foreach (Pair<PartProperties, int> gap in Parts)
            {
                if (gap.First == pp)
                {
                    return gap.Second;
                }
            }
            return 0;
        }

        internal bool Contains(PartProperties pp)
        {
            foreach (Pair<PartProperties, int> gap in Parts)
            {
                if (gap.First == pp)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The group quantity goes to the assembly group and pp.Second to each part. The
        /// PartProperties copy stores their product, so a group quantity of 3 with 2 per group
        /// gives ttt.Quantity 6. When rot is set, the 90 degree turn is applied to new Region2d
        /// objects, not to ttt.geometry or ttt.other.
        /// </summary>
        internal void AddGroupToOrder(CNS.Order order, bool rot, 
            MirrorPartEnum mirror, Dictionary<CNS.Part, PartProperties> dictparts)
        {
            CNS.AssemblyGroup ass = CNS.CreateAssemblyGroup(order, Quantity);

            foreach (Pair<PartProperties,int> pp in Parts)
            {
                PartProperties ttt = new PartProperties(pp.First);
                ttt.Quantity = Quantity * pp.Second; 
                ttt.Group = this;                
                Region2d reg = ttt.geometry;
                Region2d oreg = ttt.other;
                
                if (rot)
                {
                    reg = new Region2d(ttt.geometry);
                    reg.Rotate(Calc.PI / 2);
                    oreg = new Region2d(ttt.other);
                    oreg.Rotate(Calc.PI / 2);
                }

                // reg[0] is taken as the part outline; the loop below starts at 1 for the
                // remaining polygons.
                CNS.Part p = CNS.AddAssemblyGroupPart(ass, pp.Second, reg[0].ToElements());
                // Maps the created part to the copy that carries the group link; a repeated key is
                // overwritten.
                dictparts[p] = ttt;

                for (int i = 1; i < reg.Count; i++)
                {
                    if (reg[i].Closed)
                    {
                        // Closed CW polygons after the first become further external boundaries;
                        // CCW ones are holes and are only sent when UseHoles is set.
                        if (reg[i].Direction == Direction.CW)
                            CNS.AddExternalBoundaryToPart(p, reg[i].ToElements());
                        else
                        {
                            if (ttt.UseHoles)
                                CNS.AddHoleToPart(p, reg[i].ToElements());
                        }
                    }
                    else
                    {
                        // Open polygons become open cutting paths that start at their first
                        // vertex, with 0.1 as the last argument.
                        CNS.AddOpenCuttingPathToPart(p,
                            new CNS.Point() { x = reg[i][0].X, y = reg[i][0].Y },
                            reg[i].ToElements(), 0.1); 
                    }
                }
                
                // Every polygon of the other region is sent as an open cutting path, with 0.00001
                // as the last argument.
                foreach (Poly2d po in oreg)
                {
                    CNS.AddOpenCuttingPathToPart(p,
                        new CNS.Point() { x = po[0].X, y = po[0].Y },
                        po.ToElements(), 0.00001);
                }

                // MirrorPartEnum.No and Yes override the part's own Flip; any other value keeps
                // Flip.
                bool m = ttt.Flip;
                if (mirror == MirrorPartEnum.No)
                    m = false;
                else if (mirror == MirrorPartEnum.Yes)
                    m = true;

                // Auto and None both pass 0 as the step and differ only in the boolean; R180, R90
                // and R45 pass their step in degrees.
                if (ttt.RotationStep == RotSteps.Auto)
                    CNS.SetPartAuthorizations(p, m, true, 0);
                else if (ttt.RotationStep == RotSteps.None)
                    CNS.SetPartAuthorizations(p, m, false, 0);
                else if (ttt.RotationStep == RotSteps.R180)
                    CNS.SetPartAuthorizations(p, m, true, 180);
                else if (ttt.RotationStep == RotSteps.R90)
                    CNS.SetPartAuthorizations(p, m, true, 90);
                else if (ttt.RotationStep == RotSteps.R45)
                    CNS.SetPartAuthorizations(p, m, true, 45);
                else if (ttt.RotationStep == RotSteps.RUser)
                {
                    // Angles are space separated and parsed with the invariant culture and no
                    // thousands separator. "0 90.5" adds two authorizations, 0 and 90.5. "1,5"
                    // fails and sets wrong. Valid values are still added when others fail.
                    string[] s = ttt.UserRotation.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    bool wrong = false;
                    foreach (string ss in s)
                    {
                        double d;
                        if (Double.TryParse(ss, System.Globalization.NumberStyles.Number & ~System.Globalization.NumberStyles.AllowThousands,
                            System.Globalization.CultureInfo.InvariantCulture, out d))
                        {
                            CNS.AddPartSpecificAuthorizations(p, m, d, d);
                        }
                        else
                            wrong = true;
                    }
                    if (wrong)
                        System.Windows.Forms.MessageBox.Show("One or multiple values in user rotation are not valid - " +
                        "they were not added to order");
                }
                
                CNS.SetPartCommonCutMode(p, ttt.CommonCut);
            }
        }
    }
}
