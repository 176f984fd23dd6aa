/*
 * Holds one part: its cut contours in Geometry, contours that are never cut in OtherObjects, the
 * unoptimized outline in Original, bevel data, and identity fields kept on a PartID. The region
 * constructor and ReOptimize copy the input into Original and fill Geometry through Optimize.
 * Optimize offsets each contour by half the optimize diameter and back, and RecreateCorners then
 * sharpens corners where the original outline has them. WriteToXml and ReadFromXml store the same
 * fields under matching keys, with the PartID saved as an index into the shared object cache.
 * DirectDraw relies on Regenerate to build cached paths and extents once; Uncache drops them, so
 * it has to follow any change that should show on screen.
 */
using System;
using System.Globalization;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Turtle;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
    /// <summary>
    /// Part (Definition) with geometry and relations to id.
    /// </summary>
    public class PartDef : IDrawingXmlIO
    {
        /// <summary>
        /// Objects that shouldn't be cut, because they are too small or because they belong to a part that has been cut.
        /// </summary>
        public bool VoidPart = false;

        /// <summary>
        /// Objects attached to the part.
        /// </summary>
        public List<Entity> AttachedObjects = new List<Entity>();

        /// <summary>
        /// Geometry of part: A multipoly.
        /// </summary>
        public List<PartPoly> Geometry = new List<PartPoly>();

        /// <summary>
        /// Geometry that never should be cut, usually mesh.
        /// </summary>
        public List<PartPoly> OtherObjects = new List<PartPoly>();

        /// <summary>
        /// Advanced Chamfer
        /// </summary>
        public List<AdvancedBevel> Advanced = new List<AdvancedBevel>();

        /// <summary>
        /// Original Region.
        /// </summary>
        public Region2d Original = new Region2d();

        /// <summary>
        /// Optimization diameter.
        /// </summary>
        public double OptimizeDiameter = 0.0;


        /// <summary>
        /// Part identification.
        /// </summary>
        public PartID Partid = new PartID();


        /// <summary>
        /// You can set the zeropoint (note: the zeropoint and the bounding box has nothing to do with each other).
        /// </summary>
        public Point2d ZeroPoint = new Point2d(0.0, 0.0);

        /// <summary>
        /// Xdata
        /// </summary>
        private Dictionary<string, string> xdata = null;

        /// <summary>
        /// Ruled bevels.
        /// </summary>
        public List<RuledBevel> RuledBevels = new List<RuledBevel>();

        /// <summary>
        /// Position of rotated name text.
        /// </summary>
        public Point2d NamePos = new Point2d(0.0, 0.0);

        /// <summary>
        /// Rotation of name text.
        /// </summary>
        public double NameRot = 0.0;

        /// <summary>
        /// Show name on part if true.
        /// </summary>
        public bool NameVisible = false;

        /// <summary>
        /// Height of text. 0 = not visible.
        /// </summary>
        public double NameHeight = 3.5;

        /// <summary>
        /// Count in nesting. -1 = use name.
        /// </summary>
        public int NameCount = -1;

        /// <summary>
        /// 0 = Standard. 1 = Centered.
        /// </summary>
        public int NameType = 0;

        #region Bev5X

        /// <summary>
        /// Raw bevel information.
        /// </summary>
        public byte[] Bev5XData = null;

        /// <summary>
        /// Mirroring of bevel.
        /// </summary>
        public bool Bev5XMirror = false;

        /// <summary>
        /// Curves in 5X.
        /// </summary>
        public bool Bev5XCurves = true;

        /// <summary>
        /// Triangles in stock part.
        /// </summary>
        public List<Triangle3d> Bev5XStock = null;

        #endregion

        #region Mirror

        /// <summary>
        /// Mirror part.
        /// Note: Only use this to mirror raw imported geometry.
        /// Use the mirror command to otherwise mirror parts or contours.
        /// </summary>
        public bool Mirror
        {
            get
            {
                return _Mirror;
            }
            set
            {
                // Only the flag is stored here and no geometry moves; ApplyMirrorY is the member
                // that toggles this flag and also mirrors every contour list.
                _Mirror = value;
            }
        }

        /// <summary>
        /// Backer for mirror. Don't use this directly.
        /// </summary>
        private bool _Mirror = false;

        #endregion

        #region Cached

        /// <summary>
        /// Original path.
        /// </summary>
        private GFXPath cached_original_path;

        /// <summary>
        /// Other objects, like marks.
        /// </summary>
        private GFXPath cached_other_objects;

        /// <summary>
        /// Inkjet objects.
        /// </summary>
        private GFXPath cached_inkjet_objects = null;

        /// <summary>
        /// Compiled regions.
        /// </summary>
        private CompiledGFXPath cached_geometry;

        /// <summary>
        /// Drawn partname.
        /// </summary>
        private GFXPath cached_parttext = null;

        /// <summary>
        /// Extents.
        /// </summary>
        private Rectangle2 cached_extents;

        /// <summary>
        /// True if the machine has inkjet.
        /// </summary>
        private bool cached_have_inkjet;

        /// <summary>
        /// True if the paths are regenerated.
        /// </summary>
        private bool isRegenerated;

        #endregion

        #region Properties
        /// <summary>
        /// Visualize bevelling.
        /// </summary>
        public List<Arc2d> VisualBevel;

        /// <summary>
        /// Color by quality.
        /// </summary>
        public bool ColorByQuality = false;

        /// <summary>
        /// Color of part.
        /// </summary>
        public int PartColorRGB
        {
            get
            {
                // The part color wins only while the ColoredParts system variable is on and a
                // color is set. Otherwise GetFillRGB decides, and it checks the same condition
                // first before falling back to fixed color indices.
                if (CoreAPI.SystemVariables.ColoredParts)
                {
                    if (PartColor.HasValue)
                        return ColorUtil.ColorToRGB(PartColor.Value);
                }
                return GetFillRGB();
            }
        }

        /// <summary>
        /// Gets/sets the part color.
        /// </summary>
        public Color? PartColor
        {
            get
            {
                // The color lives on Partid, so every PartDef holding the same PartID object sees
                // the same color. The copy constructor creates exactly that sharing.
                return Partid.PartColor;
            }
            set
            {
                Partid.PartColor = value;
                // Only the docked browser panel is told to redraw. The part's cached drawing is
                // left alone, which is fine because DirectDraw reads the fill color fresh through
                // GetFillRGB on every draw.
                DockedBrowser.TriggerOnRedrawPanel(this);
            }
        }

        /// <summary>
        /// Gets or sets the name of the part.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                // This property and the identity properties after it (Date, DBID, Customer,
                // Quantity, guid, Filler, Rot, Priority, CommonCut, UseHoles, User1 to User5) hold
                // no state of their own. They read and write Partid, so parts sharing one PartID
                // share all these values.
                return Partid.Name;
            }
            set
            {
                Partid.Name = value;
            }
        }

        /// <summary>
        /// Date of part.
        /// </summary>
        public DateTime Date
        {
            get
            {
                return Partid.Date;
            }
            set
            {
                Partid.Date = value;
            }
        }

        /// <summary>
        /// DBId of part.
        /// </summary>
        public int DBID
        {
            get
            {
                // GetFillRGB uses the sign of this id: a negative DBID gives a different fill
                // color than zero or positive ones.
                return Partid.DBID;
            }
            set
            {
                Partid.DBID = value;
            }
        }

        /// <summary>
        /// Customer of part.
        /// </summary>
        public string Customer
        {
            get
            {
                return Partid.Customer;
            }
            set
            {
                Partid.Customer = value;
            }
        }

        /// <summary>
        /// Quantity of part.
        /// </summary>
        public int Quantity
        {
            get
            {
                return Partid.Quantity;
            }
            set
            {
                Partid.Quantity = value;
            }
        }

        /// <summary>
        /// Guid of part.
        /// </summary>
        public Guid guid
        {
            get
            {
                return Partid.guid;
            }
            set
            {
                Partid.guid = value;
            }
        }

        /// <summary>
        /// Filler of part.
        /// </summary>
        public int Filler
        {
            get
            {
                return Partid.Filler;
            }
            set
            {
                Partid.Filler = value;
            }
        }

        /// <summary>
        /// Rotation of part.
        /// </summary>
        public NestCNSMelbelia.RotSteps Rot
        {
            get
            {
                return Partid.Rot;
            }
            set
            {
                Partid.Rot = value;
            }
        }

        /// <summary>
        /// Priority of part.
        /// </summary>
        public NestCNSMelbelia.PriorityEnum Priority
        {
            get
            {
                return Partid.Priority;
            }
            set
            {
                Partid.Priority = value;
            }
        }

        /// <summary>
        /// Common cut flag.
        /// </summary>
        public bool CommonCut
        {
            get
            {
                return Partid.CommonCut;
            }
            set
            {
                Partid.CommonCut = value;
            }
        }

        /// <summary>
        /// Use holes.
        /// </summary>
        public bool UseHoles
        {
            get
            {
                return Partid.UseHoles;
            }
            set
            {
                Partid.UseHoles = value;
            }
        }

        /// <summary>
        /// User1.
        /// </summary>
        public string User1
        {
            get
            {
                return Partid.User1;
            }
            set
            {
                Partid.User1 = value;
            }
        }

        /// <summary>
        /// User2.
        /// </summary>
        public string User2
        {
            get
            {
                return Partid.User2;
            }
            set
            {
                Partid.User2 = value;
            }
        }

        /// <summary>
        /// User3.
        /// </summary>
        public string User3
        {
            get
            {
                return Partid.User3;
            }
            set
            {
                Partid.User3 = value;
            }
        }

        /// <summary>
        /// User4.
        /// </summary>
        public string User4
        {
            get
            {
                return Partid.User4;
            }
            set
            {
                Partid.User4 = value;
            }
        }

        /// <summary>
        /// User5.
        /// </summary>
        public string User5
        {
            get
            {
                return Partid.User5;
            }
            set
            {
                Partid.User5 = value;
            }
        }
        #endregion
        #region Functions
        /// <summary>
        /// Initializes a new instance of the <see cref="PartDef"/> class.
        /// </summary>
        public PartDef() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PartDef"/> class, by copying geometry from another part.
        /// </summary>
        /// <param name="tocopy">To copy.</param>
        public PartDef(PartDef tocopy)
        {
            // Attached entities, both contour lists and both bevel lists are deep copied through
            // their own Copy or copy constructors. Editing the new part's contours or bevels
            // therefore leaves the source part unchanged.
            VoidPart=tocopy.VoidPart;

            foreach (Entity ent in tocopy.AttachedObjects)
            {
                AttachedObjects.Add(ent.Copy());
            }
            foreach (PartPoly p in tocopy.Geometry)
            {
                Geometry.Add(new PartPoly(p, true));
            }
            foreach (PartPoly p in tocopy.OtherObjects)
            {
                OtherObjects.Add(new PartPoly(p, true));
            }
            foreach (AdvancedBevel a in tocopy.Advanced)
            {
                Advanced.Add(new AdvancedBevel(a));
            }
            foreach(RuledBevel rb in tocopy.RuledBevels)
            {
                RuledBevels.Add(new RuledBevel(rb));
            }
            Original = new Region2d(tocopy.Original);
            OptimizeDiameter = tocopy.OptimizeDiameter;
            // Partid is assigned by reference, so the copy and the source share one PartID.
            // Setting Name, Quantity or PartColor on either part changes both. CopyPropertiesTo,
            // by contrast, builds a new PartID.
            Partid = tocopy.Partid;
            ZeroPoint = new Point2d(tocopy.ZeroPoint);
            // xdata stays null when the source has none. Otherwise a new dictionary is filled
            // entry by entry, so later SetAttribute calls on either part don't reach the other.
            if (tocopy.xdata != null)
            {
                xdata = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> kvp in tocopy.xdata)
                    xdata[kvp.Key] = kvp.Value;
            }
            NamePos = new Point2d(tocopy.NamePos);
            NameRot = tocopy.NameRot;
            NameVisible = tocopy.NameVisible;
            NameHeight = tocopy.NameHeight;
            NameCount = tocopy.NameCount;
            NameType = tocopy.NameType;
            // ToArray gives the copy its own byte array. A null source leaves Bev5XData null, so
            // Is3D5X stays false for the copy as well.
            if (tocopy.Bev5XData != null)
                Bev5XData = tocopy.Bev5XData.ToArray();
            Bev5XMirror = tocopy.Bev5XMirror;
            Mirror = tocopy.Mirror;
            Bev5XCurves = tocopy.Bev5XCurves;
        }

        /// <summary>
        /// Copy properties to new partdef.
        /// </summary>
        /// <param name="pd">The pd.</param>
        public void CopyPropertiesTo(PartDef pd)
        {
            // Only settings are copied, not geometry. The target's Geometry, OtherObjects,
            // AttachedObjects, bevel lists, Original, Bev5XData and Bev5XCurves stay exactly as
            // they were.
            pd.VoidPart = VoidPart;
            pd.OptimizeDiameter = OptimizeDiameter;
            // A new PartID built from this one, so the target's name, quantity and color can later
            // change independently of this part.
            pd.Partid = new PartID(Partid);
            pd.ZeroPoint = new Point2d(ZeroPoint);
            // If this part has no xdata, the target keeps whatever xdata it already had. Otherwise
            // the target gets a fresh dictionary holding this part's entries.
            if (xdata != null)
            {
                pd.xdata = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> kvp in xdata)
                    pd.xdata[kvp.Key] = kvp.Value;
            }
            pd.NamePos = new Point2d(NamePos);
            pd.NameRot = NameRot;
            pd.NameVisible = NameVisible;
            pd.NameHeight = NameHeight;
            pd.NameCount = NameCount;
            pd.NameType = NameType;
            pd.Bev5XMirror = Bev5XMirror;
            pd.Mirror = Mirror;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PartDef"/> class from specified region.
        /// </summary>
        /// <param name="region">The region.</param>
        /// <param name="Name">The name.</param>
        /// <param name="Quantity">The quantity.</param>
        /// <param name="OptimizeDiameter">The optimization diameter.</param>
        /// <param name="cntrflags">The cntrflags.</param>
        public PartDef(Region2d region, string Name, int Quantity, double OptimizeDiameter, ContourFlags cntrflags)
        {
            this.OptimizeDiameter = OptimizeDiameter;

            // Original has to be copied before Optimize runs, because Optimize empties the region
            // it is given. Original keeps the unoptimized outline that Contains, drawing, the XML
            // writer and ReOptimize rely on.
            Original = new Region2d(region);
            this.Name = Name;
            this.Quantity = Quantity;

            // The diameter is halved to a radius: an OptimizeDiameter of 10 gives an offset radius
            // of 5. A diameter of 0 (anything up to 2e-6) makes Optimize return at once, so region
            // passes through unchanged.
            Optimize(ref region, OptimizeDiameter * 0.5, true);

            foreach (Poly2d p in region)
            {
                PartPoly pp = new PartPoly(p, null);
                // Every contour produced by the optimization gets the same ContourFlags passed to
                // this constructor.
                pp.ContourFlags = cntrflags;
                Geometry.Add(pp);
            }
        }

        /// <summary>
        /// Re-calculates geometry
        /// </summary>
        public void ReOptimize()
        {
            // Work starts from a copy of Original, so repeated calls don't stack one optimization
            // on top of another. The copy is also needed because Optimize clears its input.
            Region2d region = new Region2d(Original);
            Optimize(ref region, OptimizeDiameter * 0.5, true);
            // Geometry is replaced with new PartPolys built without ContourFlags, so flags and
            // other settings held on the previous PartPolys are not carried over. Cached drawing
            // is not cleared here; Uncache has to be called for the change to show.
            Geometry.Clear();
            foreach (Poly2d p in region)
            {
                PartPoly pp = new PartPoly(p, null);
                Geometry.Add(pp);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PartDef"/> class from a polygon.
        /// </summary>
        /// <param name="pp">The pp.</param>
        /// <param name="Name">The name.</param>
        /// <param name="Quantity">The quantity.</param>
        public PartDef(PartPoly pp, string Name, int Quantity)
        {
            // No optimization happens here. pp itself, not a copy, becomes the only Geometry
            // entry, so later changes the caller makes to pp affect this part. Original is that
            // polygon converted to a plain Poly2d.
            this.OptimizeDiameter = 0;
            Original = new Region2d(new Poly2d[] { pp.ToPoly() });
            this.Name = Name;
            this.Quantity = Quantity;
            Geometry.Add(pp);
        }
        #region Adv. Bevels
        /// <summary>
        /// Fixes the advanced.
        /// </summary>
        /// <param name="idx">The idx.</param>
        public void FixAdvanced(int idx)
        {
            // Removes every advanced bevel whose top contour index equals idx. i advances only
            // when nothing is removed, because RemoveAt shifts the next entry into slot i.
            for (int i = 0; i < Advanced.Count; )
            {
                if (Advanced[i].top == idx)
                {
                    if (Advanced[i].uniform)
                    {
                        int bot = Advanced[i].bot;
                        // A uniform bevel owns an extra contour in OtherObjects at index bot.
                        // After that contour is removed, every bot index above it is lowered by
                        // one so the remaining bevels still point at their contours. For example,
                        // with bots 2 and 5, removing 2 turns the 5 into 4.
                        OtherObjects.RemoveAt(bot);
                        for (int j = 0; j < Advanced.Count; j++)
                        {
                            if (Advanced[j].bot > bot)
                                Advanced[j].bot--;
                        }
                    }
                    Advanced.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
        #endregion
        #region Used by optimize
        #region Quality
        /// <summary>
        /// Set quality for all poly in the part.
        /// </summary>
        /// <param name="qext">qext</param>
        /// <param name="qint">qint</param>
        /// <param name="qother">qother</param>
        public void SetQuality(Quality qext, Quality qint, Quality qother)
        {
            foreach (PartPoly p in Geometry)
            {
                // Counterclockwise contours get qint and every other direction gets qext. All
                // nodes of one contour get the same quality, and every node of every OtherObjects
                // contour gets qother.
                Quality q = p.Direction == Direction.CounterClockwise ? qint : qext;
                for (int i = 0; i < p.NodeCount; i++)
                    p[i].Quality = q;
            }
            foreach (PartPoly p in OtherObjects)
            {
                for (int i = 0; i < p.NodeCount; i++)
                    p[i].Quality = qother;
            }
        }
        #endregion
        #region Drawing
        /// <summary>
        /// Draws an arc at the specified color.
        /// </summary>
        /// <param name="a">The arc.</param>
        /// <param name="col">The color.</param>
        void DrawArc(Arc2d a, int col)
        {
            // Adds a permanent arc entity to the drawing in the given color index. Unlike the
            // three-argument overload, it neither redraws nor halts.
            CadAPI.AddArc(a, col);
        }
        /// <summary>
        /// Draws a point at the specified color.
        /// </summary>
        /// <param name="pt">Point.</param>
        /// <param name="col">Color.</param>
        void DrawPoint(Point2d pt, int col)
        {
            // Adds a permanent point entity in the given color index, without redrawing or
            // halting.
            CadAPI.AddPoint(pt, col);
        }
        #endregion
        #region OptimizeOld
        /// <summary>
        /// Optimizes the specified part in the region.
        /// </summary>
        /// <param name="region">The region.</param>
        /// <param name="offradius">The offset radius.</param>
        /// <param name="recreatecorners">Recreate corners.</param>
        public void OptimizeOld(ref Region2d region, double offradius, bool recreatecorners)
        {
            #region Check Fast Exit
            // A radius at or below 1e-6 returns before anything else, leaving region exactly as
            // given.
            if (offradius <= 1e-6)
                return;
            // orig keeps the input for the circular contours and for the corner test in
            // RecreateCorners. region is passed by ref, so region.Clear() empties the caller's own
            // object.
            Region2d orig = new Region2d(region);
            region.Clear();
            #endregion
            #region Split region, all circular contours leads to complete pipes
            List<Poly2d> circularpipes = new List<Poly2d>();
            foreach (Poly2d p in orig)
            {
                // Clockwise contours are copied straight into the work list. The others are
                // dropped when their area is no more than a circle of radius offradius, and set
                // aside untouched when nearly circular.
                if (p.Direction == Direction.Clockwise)
                    region.Add(new Poly2d(p));
                else
                {
                    const double extracorr = 0.000001;
                    double circularMinArea = offradius * offradius * Math.PI + extracorr;
                    if (p.Area > circularMinArea)  // We don't allow opt out of corners that doesn't fit at any angle.
                    {
                        if (p.IsCircular(0.9999)) // Not absolutely circular, but >0.9999.
                            circularpipes.Add(new Poly2d(p));
                        else region.Add(new Poly2d(p));
                    }
                }
            }
            #endregion
            #region Clean before optimize
            foreach (Poly2d p in region)
            {
                // Arcs whose segment height is under 1e-3 are flattened to straight edges before
                // offsetting. For example, a bulged edge rising 0.0005 above its chord becomes a
                // line.
                for (int i = 0; i < p.EdgeCount; i++)
                {
                    Arc2d a = p.Arc(i);
                    if (a.Bulge != 0.0 && a.SegmentHeight < 1e-3)
                        p[i].Bulge = 0.0;
                }
            }
            region.Clean(1e-3);
            #endregion
            #region Offset cw
            Region2d ccw = new Region2d();
            foreach (Poly2d p in region)
            {
                // Each contour is offset by offradius with mitred gaps, and Union splits the
                // result into loops. Open loops are closed and given the contour's direction
                // before being collected in ccw.
                Poly2d negpoly = p.Offset(offradius, OffsetGapType.Miter, 0.0, true);
                if (p.Direction == Direction.Clockwise)
                {
                    foreach (Poly2d u in negpoly.Union())
                    {
                        if (!u.Closed)
                        {
                            u.Closed = true;
                            u.Direction = Direction.Clockwise;
                        }
                        ccw.Add(u);
                    }
                    continue;
                }

                // ccw part
                negpoly.Reverse();
                Region2d r = negpoly.Union();
                r.ReversePolys();
                foreach (Poly2d u in r)
                {
                    if (!u.Closed)
                    {
                        u.Closed = true;
                        u.Direction = Direction.CounterClockwise;
                    }
                    ccw.Add(u);
                }
            }
            ccw.Clean(1e-3);
            #endregion
            #region Offset ccw
            ccw.Clean(1e-3);

            foreach (Poly2d p in ccw)
                p.MergeArcs(1e-3);

            // Only results with at least two edges survive. A start-to-end gap under 0.1 is
            // closed, and closed contours of area 1e-6 or less are dropped as degenerate.
            Region2d filtered = new Region2d();
            foreach (Poly2d p in ccw.Polys)
            {
                if (p.EdgeCount >= 2)
                {
                    if (p.Start.Distance(p.End) < 0.1)
                        p.Closed = true;

                    if (p.Closed && p.Area > 1e-6)
                    {
                        filtered.Add(p);
                    }
                }
            }
            ccw = filtered;
            #endregion
            #region Final polys
            // The surviving contours are offset back by -offradius into a fresh region.
            // RecreateCorners afterwards looks for arcs whose radius equals offradius.
            region.Clear();
            ccw.Clean(1e-3);
            foreach (Poly2d p in ccw)
                region.Add(p.Offset(-offradius, OffsetGapType.Miter, 0.0, true));
            #endregion
            region.Clean(1e-3);

            #region Recreate pipes
            // With recreatecorners set, rounded corners are made sharp again wherever the original
            // region has a real corner at that spot; see RecreateCorners.
            if (recreatecorners)
                RecreateCorners(region, offradius, orig);
            #endregion
            #region Separate cw circles we did separate above

            // Nearly circular contours set aside at the start are added back unchanged, after all
            // the offsetting and corner work.
            foreach (Poly2d p in circularpipes)
                region.Add(p);
            #endregion
            #region Buggfixing

            // A final arc merge and clean at 0.0001, a tenth of the 1e-3 tolerance used in the
            // steps above.
            foreach (Poly2d p in region)
            {
                p.MergeArcs(0.0001);
            }
            region.Clean(0.0001);
            #endregion
        }
        #endregion
        #endregion
        /// <summary>
        /// Optimizes the specified region.
        /// </summary>
        /// <param name="region">The region.</param>
        /// <param name="offradius">The offset radius.</param>
        /// <param name="recreatecorners">Recreate corners.</param>
        public void Optimize(ref Region2d region, double offradius, bool recreatecorners)
        {
            #region Check Fast Exit
            // A radius at or below 1e-6 returns before region is touched, so the caller's contours
            // stay exactly as given.
            if (offradius <= 1e-6)
                return;
            // orig is copied before region.Clear(). That Clear empties the caller's own object, so
            // callers that still need the input must copy it first, as the region constructor and
            // ReOptimize do through Original.
            Region2d orig = new Region2d(region);
            region.Clear();
            #endregion

            #region Split region, all circular contours leads to complete pipes
            List<Poly2d> circularpipes = new List<Poly2d>();

            foreach (Poly2d p in orig)
            {
                var dir = p.Direction;
                // Counterclockwise contours are always kept for offsetting. Every other contour
                // goes through the area and circularity tests below.
                if (dir == Direction.CounterClockwise)
                    region.Add(new Poly2d(p));
                else
                {
                    const double extracorr = 0.000001;
                    // A hole (clockwise) with area no larger than a circle of the tool
                    // radius (plus a tiny margin) is dropped entirely. Example: offradius 5 gives
                    // about 78.54 as the limit, so a hole with area 70 disappears.
                    double circularMinArea = offradius * offradius * Math.PI + extracorr;
                    if (p.Area > circularMinArea)  // We don't allow opt out of corners that doesn't fit at any angle.
                    {
                        if (p.IsCircular(0.9999)) // Not absolutely circular, but >0.9999.
                            circularpipes.Add(new Poly2d(p));
                        else 
                            region.Add(new Poly2d(p));
                    }
                }
            }
            #endregion

            // negpolys collects at most one result per processed contour. A contour whose union
            // comes back empty disappears from the result.
            Region2d negpolys = new Region2d();

            #region Offset cw
            foreach (Poly2d p in region)
            {
                // Pressing Escape aborts the run. region is pointed at orig, the untouched copy of
                // the input, so the caller gets every original contour back, including small holes
                // that would otherwise have been dropped.
                if (CoreAPI.IsEscapeDown())
                {
                    region = orig;
                    return;
                }

                p.Clean(1e-3);
                // Holes (clockwise) are reversed around each union so PolyClip2d.Union sees the
                // orientation it expects, then reversed back so the hole keeps its direction.
                bool isHole = p.Direction == Direction.Clockwise;
                Poly2d negpoly = p.Offset(offradius, OffsetGapType.Miter, 0.0);
                if (isHole)
                    negpoly.Reverse();
                // Union resolves the self-intersections the offset created. Of the resulting
                // pieces only the largest by area is kept: pieces of area 120 and 3 keep the 120
                // one and drop the sliver.
                Region2d r = PolyClip2d.Union(negpoly, false, false);
                if (r.Count > 0)
                {
                    negpoly = r[0];
                    if (r.Count > 1)
                    {
                        double a = negpoly.Area;
                        for (int i = 1; i < r.Count; i++)
                        {
                            double area = r[i].Area;
                            if (area > a)
                            {
                                a = area;
                                negpoly = r[i];
                            }
                        }
                    }

                    // The hole gets its own direction back before the second offset, so -offradius
                    // moves the contour to the opposite side from the first offset.
                    if (isHole) negpoly.Reverse();

                    negpoly.Clean(1e-3);
                    // The second offset, by -offradius, takes the contour back toward its original
                    // size. Detail that vanished in the first offset does not come back here.
                    negpoly = negpoly.Offset(-offradius, OffsetGapType.Miter, 0.0);
                    if (isHole) negpoly.Reverse();
                    // The same union and largest-piece choice is repeated, and the hole direction
                    // is restored again before the contour is stored.
                    r = PolyClip2d.Union(negpoly, false, false);
                    if (r.Count > 0)
                    {
                        negpoly = r[0];

                        if (r.Count > 1)
                        {
                            double a = negpoly.Area;
                            for (int i = 1; i < r.Count; i++)
                            {
                                double area = r[i].Area;
                                if (area > a)
                                {
                                    a = area;
                                    negpoly = r[i];
                                }
                            }
                        }

                        if (isHole) negpoly.Reverse();
                        negpolys.Add(negpoly);
                    }
                }
            }
            #endregion

            // Offsetting CW poly.
            region = negpolys;

            #region Recreate pipes
            // With recreatecorners set, corners rounded by the round trip are sharpened again
            // wherever orig has a corner there.
            if (recreatecorners)
                RecreateCorners(region, offradius, orig);
            #endregion

            #region Buggfixing
            // Cleaning here uses 0.0001, a tenth of the 1e-3 tolerance applied to each contour
            // above.
            region.Clean(0.0001);
            #endregion

            #region Finally separate cw circles
            // Nearly circular holes are added last, so they are never offset, corner-rebuilt or
            // cleaned.
            foreach (Poly2d p in circularpipes)
                region.Add(p);
            #endregion
        }


        /// <summary>
        /// Draws a point for debug at specified color. Halts program execution based on the given flag.
        /// </summary>
        /// <param name="pt">The point.</param>
        /// <param name="colorindex">The colorIndex.</param>
        /// <param name="halt">The halt flag.</param>
        void DrawPoint(Point2d pt,int colorindex,bool halt)
        {
            // Adds the point as a real drawing entity and redraws at once. When halt is set, it
            // stops through CoreAPI.Halt so intermediate geometry can be inspected step by step.
            CadAPI.AddPoint(pt, colorindex);
            CoreAPI.Redraw();
            if (halt)
                CoreAPI.Halt();
        }

        /// <summary>
        /// Draws an arc for debug at specified color. Halts program execution based on the given flag.
        /// </summary>
        /// <param name="a">The arc.</param>
        /// <param name="colorindex">The color index.</param>
        /// <param name="halt">The halt flag.</param>
        void DrawArc(Arc2d a, int colorindex, bool halt)
        {
            // Same as the point variant: adds the arc, redraws, and halts when asked.
            CadAPI.AddArc(a, colorindex);
            CoreAPI.Redraw();
            if (halt)
                CoreAPI.Halt();
        }

        /// <summary>
        /// Recreates the corners.
        /// </summary>
        /// <param name="region">The target region.</param>
        /// <param name="offradius">The off radius.</param>
        /// <param name="orig">The original region.</param>
        static void RecreateCorners(Region2d region, double offradius, Region2d orig)
        {
            // Works on each result contour in place. It looks for arcs of radius offradius that
            // sit like fillets between two neighbouring edges and, where the original region has a
            // sharp corner at that spot, replaces the arc and its neighbours with the two edges
            // extended to meet.
            foreach (Poly2d p in region)
            {
                p.MergeArcs(0.0001); // For exactness, must be bigger than cleaning above.
                // A list of arcs lets edges be replaced and removed by index; the polygon is
                // rebuilt from this list afterwards.
                List<Arc2d> arcs = new List<Arc2d>();
                foreach (Arc2d a in p)
                    arcs.Add(a);
                for (int i = 0; i < arcs.Count; i++)
                {
                    Arc2d a = arcs[i];
                    // Only arcs whose radius matches offradius within 1e-3 are candidates. With
                    // offradius 5, radii from about 4.999 to 5.001 qualify.
                    if (Calc.Equals(a.Radius, offradius, 1e-3))
                    {
                        // Neighbours are taken cyclically through Calc.Mod: for the first arc,
                        // prev is the last arc, and for the last arc, next is the first.
                        Arc2d prev = arcs[Calc.Mod(i - 1, arcs.Count)];
                        Arc2d next = arcs[Calc.Mod(i + 1, arcs.Count)];

                        // Both neighbours are offset by offradius. When the offset prev ends where
                        // the offset next starts (within 1e-3), the arc is treated as a fillet
                        // between them, and the three-point path below runs through the arc's
                        // center.
                        prev = prev.Offset(offradius);
                        next = next.Offset(offradius);
                        if (prev.End.Equals(next.Start, 1e-3))
                        {
                            Poly2d line = new Poly2d();
                            line.Add(new PolyPoint2d(prev.Start.X, prev.Start.Y, prev.Bulge));
                            line.Add(new PolyPoint2d(a.Center.X, a.Center.Y, next.Bulge));
                            line.Add(new PolyPoint2d(next.End.X, next.End.Y, 0.0));

                            // Offsetting that path by -offradius with extended gaps (limit 10000 ×
                            // offradius) turns its two legs back into the neighbour edges, now
                            // extended until they meet in a sharp corner.
                            Poly2d lineneg = line.Offset(-offradius, OffsetGapType.Extend, 10000 * offradius);

                            // The rebuilt corner is accepted only when the offset gives exactly
                            // two edges and the new corner point lies within 1e-3 of the original
                            // region. A corner is therefore sharpened only where the original
                            // outline had one.
                            if (lineneg.EdgeCount == 2 && orig.Distance(lineneg[1]) <= 1e-3)
                            {
                                // Both neighbours are replaced by the extended edges and the
                                // fillet is removed. i is stepped back so the loop examines the
                                // arc that moved into slot i.
                                arcs[Calc.Mod(i - 1, arcs.Count)] = lineneg.Arc(0);
                                arcs[Calc.Mod(i + 1, arcs.Count)] = lineneg.Arc(1);
                                arcs.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                }
                // The polygon is rebuilt from the edited arc list, forced closed and cleaned at
                // 1e-3.
                p.Clear();
                foreach (Arc2d a in arcs)
                    p.Add(a);

                p.Closed = true;
                p.Clean(1e-3);
            }
        }
        #endregion
        // Part XML I/O
        #region HasBevel,ToRegion,ToRegionAll
        /// <summary>
        /// Determines if part geometry has bevels.
        /// </summary>
        /// <value><c>true</c> if this instance has bevel; otherwise, <c>false</c>.</value>
        public bool HasBevel
        {
            get
            {
                // Only Geometry is inspected, so OtherObjects never count and an empty part gives
                // false. HasTopBevel and HasBottomBevel below follow the same rule with their own
                // flag.
                foreach (PartPoly p in Geometry)
                {
                    if (p.HasBevel) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Determines if part geometry has top bevels.
        /// </summary>
        /// <value><c>true</c> if this instance has bevel; otherwise, <c>false</c>.</value>
        public bool HasTopBevel
        {
            get
            {
                foreach (PartPoly p in Geometry)
                {
                    if (p.HasTopBevel) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Determines if part geometry has bottom bevels.
        /// </summary>
        /// <value><c>true</c> if this instance has bevel; otherwise, <c>false</c>.</value>
        public bool HasBottomBevel
        {
            get
            {
                foreach (PartPoly p in Geometry)
                {
                    if (p.HasBottomBevel) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Converts part to region.
        /// </summary>
        /// <returns>The converted part.</returns>
        public Region2d ToRegion()
        {
            Region2d reg = new Region2d();
            foreach (PartPoly p in Geometry)
            {
                reg.Add(p.ToPoly());
            }
            // OtherObjects are used only when Geometry yields nothing, so a part holding only
            // uncut contours still returns a non-empty region.
            if (reg.Count <= 0)
            {
                foreach (PartPoly p in OtherObjects)
                {
                    reg.Add(p.ToPoly());
                }
            }
            return reg;
        }

        /// <summary>
        /// Converts all to region.
        /// </summary>
        /// <returns>The region.</returns>
        public Region2d ToRegionAll()
        {
            // Unlike ToRegion, both lists are always included: Geometry first, then OtherObjects.
            Region2d reg = new Region2d();
            foreach (PartPoly p in Geometry)
            {
                reg.Add(p.ToPoly());
            }
            foreach (PartPoly p in OtherObjects)
            {
                reg.Add(p.ToPoly());
            }
            return reg;
        }
        #endregion

        /// <summary>
        /// Determines if the part's region contains the specified point.
        /// </summary>
        /// <param name="pt">The point.</param>
        /// <returns>True if the part contains the point.</returns>
        public bool Contains(Point2d pt)
        {
            // Tests against Original, not the optimized Geometry. A point outside the region but
            // less than 0.1 away from it also counts, so picks on or just beside an edge hit the
            // part.
            if (Original.Contains(pt) || Original.Distance(pt) < 0.1)
                return true;
            return false;
        }

        /// <summary>
        /// Writes the CAM object entity.
        /// </summary>
        /// <param name="wd">The writer data.</param>
        /// <param name="where">The where.</param>
        /// <param name="name">The name.</param>
        /// <param name="ep">The entity.</param>
        /// <returns>The new xmlnode.</returns>
        internal static XmlNode WriteCAMObjectEntity(DIGWriterData wd, XmlNode where, string name, Entity ep)
        {
            // Creates a child element with the given name, lets the entity write itself into it,
            // appends it under where, and returns the new element.
            XmlNode nd = wd.Document.CreateElement(name);
            ep.WriteToXml(wd, ref nd);
            where.AppendChild(nd);
            return nd;
        }
        /// <summary>
        /// Reads CAM object entity from xml.
        /// </summary>
        /// <param name="rd">The reader.</param>
        /// <param name="where">The node.</param>
        /// <returns>The new entity.</returns>
        internal static Entity ReadCAMObjectEntity(DIGReaderData rd, XmlNode where)
        {
            // The entity's type name is read from a child element's text and passed with the node
            // to DIGFileIO.CreateEntityByName. The new entity then reads its own data from the
            // same node.
            string n = where[ad.ajm.kxt()].InnerText;
            Entity e = DIGFileIO.CreateEntityByName(n, where);
            if (e == null)
                e = DIGFileIO.CreateEntityByName(n, where);
            e.ReadFromXml(rd, where);
            return e;
        }

        #region XML I/O
        /// <summary>
        /// Writes the part to xml.
        /// </summary>
        /// <param name="wd">The writer data.</param>
        /// <param name="where">The node.</param>
        public void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            // Partid is written as its index in wd.ObjectCache, not inline, so the PartID must
            // already be in that cache. Parts sharing one PartID write the same index, and
            // ReadFromXml joins them to one object again.
            wd.WriteInteger(where, ad.ajm.irp(), wd.ObjectCache[Partid]);
            wd.WriteBool(where, ad.ajm.uvc(), VoidPart);

            if (Bev5XData != null)
            {
                // Raw 5X bevel bytes are written as Base64 text with line breaks. Nothing is
                // written when Bev5XData is null, and the reader then leaves it null.
                string b64 = Convert.ToBase64String(Bev5XData, Base64FormattingOptions.InsertLineBreaks);
                wd.WriteString(where, ad.ajm.uvd(), b64);
            }

            wd.WriteBool(where, ad.ajm.uve(), Bev5XMirror);
            wd.WriteBool(where, ad.ajm.uvf(), Bev5XCurves);
            wd.WriteBool(where, ad.ajm.dzq(), Mirror);
            // A count of -1 marks a null Bev5XStock, so the reader can tell null from an empty
            // list. Each triangle then takes nine reals, one per coordinate of p1, p2 and p3, each
            // keyed by a prefix plus the triangle index.
            wd.WriteInteger(where, ad.ajm.uvg(), Bev5XStock == null ? -1 : Bev5XStock.Count);

            if (Bev5XStock != null)
            {
                for (int i = 0; i < Bev5XStock.Count; i++)
                {
                    wd.WriteReal(where, ad.ajm.uvh() + i, Bev5XStock[i].p1.x);
                    wd.WriteReal(where, ad.ajm.uvi() + i, Bev5XStock[i].p1.y);
                    wd.WriteReal(where, ad.ajm.uvj() + i, Bev5XStock[i].p1.z);

                    wd.WriteReal(where, ad.ajm.uvk() + i, Bev5XStock[i].p2.x);
                    wd.WriteReal(where, ad.ajm.uvl() + i, Bev5XStock[i].p2.y);
                    wd.WriteReal(where, ad.ajm.uvm() + i, Bev5XStock[i].p2.z);

                    wd.WriteReal(where, ad.ajm.uvn() + i, Bev5XStock[i].p3.x);
                    wd.WriteReal(where, ad.ajm.uvo() + i, Bev5XStock[i].p3.y);
                    wd.WriteReal(where, ad.ajm.uvp() + i, Bev5XStock[i].p3.z);
                }
            }

            // Attached entities, Geometry and OtherObjects are each written as a count plus one
            // child element per item, named by a prefix and the item's index. An empty list writes
            // no count, which the reader treats as 0.
            if (AttachedObjects.Count > 0)
            {
                wd.WriteInteger(where, ad.ajm.uvq(), AttachedObjects.Count);

                for (int i = 0; i < AttachedObjects.Count; i++)
                {
                    WriteCAMObjectEntity(wd, where, ad.ajm.uvr() + i, AttachedObjects[i]);
                }
            }

            if (Geometry.Count > 0)
            {
                wd.WriteInteger(where, ad.ajm.uvs(), Geometry.Count);

                XmlNode nd;
                for (int i = 0; i < Geometry.Count; i++)
                {
                    nd = wd.Document.CreateElement(ad.ajm.uvt() + i);
                    Geometry[i].WriteToXml(wd, ref nd);
                    where.AppendChild(nd);
                }
            }

            if (OtherObjects.Count > 0)
            {
                wd.WriteInteger(where, ad.ajm.uvu(), OtherObjects.Count);

                XmlNode nd;

                for (int i = 0; i < OtherObjects.Count; i++)
                {
                    nd = wd.Document.CreateElement(ad.ajm.uvu() + i);
                    OtherObjects[i].WriteToXml(wd, ref nd);
                    where.AppendChild(nd); ;
                }
            }

            // Original is stored by wrapping it in a solid EntityHatch and writing that entity;
            // ReadFromXml reads the hatch back and takes its RawRegion.
            if (Original != null)
            {
                EntityHatch eh = new EntityHatch(Original, HatchStyle.Solid, 0.0, 0.0, Point2d.Origo);
                WriteCAMObjectEntity(wd, where, ad.ajm.uvv(), eh);
            }

            wd.WriteReal(where, ad.ajm.uvw(), OptimizeDiameter);

            wd.WriteReal(where, ad.ajm.huz(), ZeroPoint.x);
            wd.WriteReal(where, ad.ajm.huy(), ZeroPoint.y);

            // Name
            wd.WriteBool(where, ad.ajm.hsx(), NameVisible);
            wd.WriteReal(where, ad.ajm.uvx(), NamePos.x);
            wd.WriteReal(where, ad.ajm.uvy(), NamePos.y);
            wd.WriteReal(where, ad.ajm.uvz(), NameRot);
            wd.WriteReal(where, ad.ajm.uwa(), NameHeight);
            wd.WriteInteger(where, ad.ajm.uwb(), NameCount);
            wd.WriteInteger(where, ad.ajm.uwc(), NameType);


            // Advanced bevels are written as flat values whose keys end in the bevel's index. Each
            // connection pair is keyed by both the bevel index and the pair index. The count is
            // always written, even when it is zero.
            wd.WriteInteger(where, ad.ajm.uwd(), Advanced.Count);

            int cnt = 0;
            foreach (AdvancedBevel a in Advanced)
            {
                string _cnt = cnt.ToString();
                wd.WriteBool(where, ad.ajm.uwe() + _cnt, a.uniform);
                wd.WriteReal(where, ad.ajm.uwf() + _cnt, a.bl);
                wd.WriteReal(where, ad.ajm.uwg() + _cnt, a.tl);
                wd.WriteInteger(where, ad.ajm.uwh() + _cnt, a.top);
                wd.WriteInteger(where, ad.ajm.uwi() + _cnt, a.bot);
                wd.WriteReal(where, ad.ajm.uwj() + _cnt, a.bp);
                wd.WriteReal(where, ad.ajm.uwk() + _cnt, a.tp);
                wd.WriteReal(where, ad.ajm.uwl() + _cnt, a.Accuracy);
                wd.WriteInteger(where, ad.ajm.uwm() + _cnt, a.con.Count);
                for (int i = 0; i < a.con.Count; i++)
                {
                    wd.WriteReal(where, ad.ajm.uwn() + _cnt + ad.ajm.fis() + i, a.con[i].First);
                    wd.WriteReal(where, ad.ajm.uwo() + _cnt + ad.ajm.fis() + i, a.con[i].Second);
                }
                cnt++;
            }

            // Ruled bevels
            wd.WriteInteger(where, ad.ajm.uwp(), RuledBevels.Count);
            // Ruled bevels use the same flat layout: the two z levels, then x, y and bulge for
            // every node of p1 and p2, then the connection pairs, all keyed by the bevel index.
            int cnt2 = 0;
            foreach (RuledBevel rb in RuledBevels)
            {
                string _cnt = cnt2.ToString();
                wd.WriteReal(where, ad.ajm.gbs() + _cnt, rb.z1);
                wd.WriteReal(where, ad.ajm.gbr() + _cnt, rb.z2);
                wd.WriteInteger(where, ad.ajm.uwq() + _cnt, rb.p1.NodeCount);
                for (int i = 0; i < rb.p1.NodeCount; i++)
                {
                    wd.WriteReal(where, ad.ajm.uwr() + _cnt + ad.ajm.fis() + i, rb.p1[i].x);
                    wd.WriteReal(where, ad.ajm.uws() + _cnt + ad.ajm.fis() + i, rb.p1[i].y);
                    wd.WriteReal(where, ad.ajm.uwt() + _cnt + ad.ajm.fis() + i, rb.p1[i].Bulge);
                }

                wd.WriteInteger(where, ad.ajm.uwu() + _cnt, rb.p2.NodeCount);
                for (int i = 0; i < rb.p2.NodeCount; i++)
                {
                    wd.WriteReal(where, ad.ajm.uwv() + _cnt + ad.ajm.fis() + i, rb.p2[i].x);
                    wd.WriteReal(where, ad.ajm.uww() + _cnt + ad.ajm.fis() + i, rb.p2[i].y);
                    wd.WriteReal(where, ad.ajm.uwx() + _cnt + ad.ajm.fis() + i, rb.p2[i].Bulge);
                }
                wd.WriteInteger(where, ad.ajm.uwy() + _cnt, rb.con.Count);
                for (int i = 0; i < rb.con.Count; i++)
                {
                    wd.WriteReal(where, ad.ajm.uwz() + _cnt + ad.ajm.fis() + i, rb.con[i].First);
                    wd.WriteReal(where, ad.ajm.uxa() + _cnt + ad.ajm.fis() + i, rb.con[i].Second);
                }
                cnt2++;
            }

            if (xdata != null)
            {
                // xdata becomes one string. Each key and each value is followed by the same
                // marker, and any occurrence of that marker inside them is replaced first, so no
                // entry can be split when the string is read back.
                string str = ad.ajm.dkb();

                foreach (var v in xdata)
                {
                    string key = v.Key;
                    string value = v.Value;
                    key = key.Replace(ad.ajm.hrq(),ad.ajm.dql());
                    value = value.Replace(ad.ajm.hrq(), ad.ajm.dql());
                    str = str + key + ad.ajm.hrq() + value + ad.ajm.hrq();
                }

                str.TrimEnd(new char[] { '¤' });
                wd.WriteString(where, ad.ajm.uxb(), str);
            }
        }

        /// <summary>
        /// Reads part from xml.
        /// </summary>
        /// <param name="rd">The reader.</param>
        /// <param name="where">The node.</param>
        public void ReadFromXml(DIGReaderData rd, XmlNode where)
        {
            // A missing element returns the default string and leaves Bev5XData null. Any other
            // text must be valid Base64, or Convert.FromBase64String throws a FormatException.
            string b64 = rd.ReadString(where, ad.ajm.uvd(), ad.ajm.dkb());
            if (b64 != ad.ajm.dkb())
                Bev5XData = Convert.FromBase64String(b64);
            Bev5XMirror = rd.ReadBool(where, ad.ajm.uve(), false);
            Bev5XCurves = rd.ReadBool(where, ad.ajm.uvf(), true);
            Mirror = rd.ReadBool(where, ad.ajm.dzq(), false);
            // Bev5XStock is created only for a stored count of 0 or more. A value of -1, or a
            // missing one, leaves it null, matching what WriteToXml stores for a null list.
            int stockcnt = rd.ReadInteger(where, ad.ajm.uvg(), -1);
            if (stockcnt >= 0)
                Bev5XStock = new List<Triangle3d>();
            for (int i = 0; i < stockcnt; i++)
            {
                Point3d pt1 = new Point3d(rd.ReadReal(where, ad.ajm.uvh() + i, 0.0), rd.ReadReal(where, ad.ajm.uvi() + i, 0.0), rd.ReadReal(where, ad.ajm.uvj() + i, 0.0));
                Point3d pt2 = new Point3d(rd.ReadReal(where, ad.ajm.uvk() + i, 0.0), rd.ReadReal(where, ad.ajm.uvl() + i, 0.0), rd.ReadReal(where, ad.ajm.uvm() + i, 0.0));
                Point3d pt3 = new Point3d(rd.ReadReal(where, ad.ajm.uvn() + i, 0.0), rd.ReadReal(where, ad.ajm.uvo() + i, 0.0), rd.ReadReal(where, ad.ajm.uvp() + i, 0.0));
                Bev5XStock.Add(new Triangle3d(pt1, pt2, pt3));
            }

            // A non-negative index picks the PartID shared through rd.ObjectCache. Without one, a
            // fresh PartID is made and its fields are read from this node just below.
            int ptb = rd.ReadInteger(where,ad.ajm.irp(), -1);
            if (ptb < 0)
                Partid = new PartID();
            else
                Partid = rd.ObjectCache[ptb] as PartID;

            // Throws when the cache gives null or an object that isn't a PartID, since every
            // identity property reads and writes Partid.
            if (Partid == null)
                throw new Exception(ad.ajm.uxc());

            if (ptb < 0)
            {
                Name = rd.ReadString(where, ad.ajm.eju(), ad.ajm.fyc());
                Quantity = rd.ReadInteger(where, ad.ajm.dyi());
                // The date text is parsed with the invariant culture, so it reads the same under
                // any machine locale; text that doesn't parse throws.
                Date = DateTime.Parse(rd.ReadString(where, ad.ajm.evz()), CultureInfo.InvariantCulture);
                Customer = rd.ReadString(where, ad.ajm.fnj());
                // The guid the fresh PartID already holds is passed as the default, so a missing
                // element keeps it.
                guid = new Guid(rd.ReadString(where, ad.ajm.uxd(), guid.ToString()));
            }

            VoidPart = rd.ReadBool(where, ad.ajm.uvc());

            // Lists are appended to, not cleared, so reading expects a freshly constructed
            // PartDef. Reading into a filled one would duplicate attached objects, contours and
            // bevels.
            int attachcnt = rd.ReadInteger(where, ad.ajm.uvq(), 0);
            for (int i = 0; i < attachcnt; i++)
            {
                Entity att = ReadCAMObjectEntity(rd,where[ad.ajm.uvr() + i]);
                AttachedObjects.Add(att);
            }

            int geomcnt = rd.ReadInteger(where, ad.ajm.uvs(), 0);
            for (int i = 0; i < geomcnt; i++)
            {
                XmlNode nd = where[ad.ajm.uvt() + i];
                PartPoly pp = new PartPoly();
                pp.ReadFromXml(rd,nd);
                Geometry.Add(pp);
            }
            int othcnt = rd.ReadInteger(where, ad.ajm.uvu(), 0);
            var nodes = CoreAPI.GetChildNodes(where); 
            for (int i = 0; i < othcnt; i++)
            {
                XmlNode nd = nodes[ad.ajm.uvu() + i];
                PartPoly pp = new PartPoly();
                pp.ReadFromXml(rd,nd);
                OtherObjects.Add(pp);
            }

            // Original is replaced only when the hatch element exists; otherwise the empty
            // Region2d from the field initializer stays. An element that doesn't read back as an
            // EntityHatch throws.
            XmlNode Nrg = where[ad.ajm.uvv()];
            if (Nrg != null)
            {
                EntityHatch eh = ReadCAMObjectEntity(rd, Nrg) as EntityHatch;
                if (eh == null)
                    throw new Exception(ad.ajm.uxe());
                Original = eh.RawRegion;
            }

            OptimizeDiameter = rd.ReadReal(where,ad.ajm.uvw());

            // ZeroPoint and NamePos are updated through their x and y fields, so the existing
            // Point2d objects are kept.
            ZeroPoint.x = rd.ReadReal(where, ad.ajm.huz(), 0.0);
            ZeroPoint.y = rd.ReadReal(where, ad.ajm.huy(), 0.0);

            // Name
            NameVisible = rd.ReadBool(where, ad.ajm.hsx(), false);
            NamePos.x = rd.ReadReal(where, ad.ajm.uvx(), 0.0);
            NamePos.y = rd.ReadReal(where, ad.ajm.uvy(), 0.0);
            NameRot = rd.ReadReal(where, ad.ajm.uvz(), 0.0);
            NameHeight = rd.ReadReal(where, ad.ajm.uwa(), 3.5);
            NameCount = rd.ReadInteger(where, ad.ajm.uwb(), -1);
            // When its element is missing, NameType is derived from NameCount: a NameCount of 3
            // gives 1, and the default of -1 gives 0.
            NameType = rd.ReadInteger(where, ad.ajm.uwc(), NameCount > 0 ? 1 : 0);


            int acount = rd.ReadInteger(where, ad.ajm.uwd(), 0);
            for (int i = 0; i < acount; i++)
            {
                string _cnt = i.ToString();
                // Constructor arguments are passed as top, bot, tp, bp, tl, bl, uniform, each read
                // from the key WriteToXml used for that member, so the order differs from the
                // write order but the pairing holds.
                AdvancedBevel a = new AdvancedBevel(rd.ReadInteger(where, ad.ajm.uwh() + _cnt, 0), rd.ReadInteger(where, ad.ajm.uwi() + _cnt, 0),
                                                    rd.ReadReal(where, ad.ajm.uwk() + _cnt, 0.0), rd.ReadReal(where, ad.ajm.uwj() + _cnt, 0.0),
                                                    rd.ReadReal(where, ad.ajm.uwg() + _cnt, 0.0), rd.ReadReal(where, ad.ajm.uwf() + _cnt, 0.0),
                                                    rd.ReadBool(where, ad.ajm.uwe() + _cnt, false));
                // Accuracy falls back to whatever the constructor set. The constructor's
                // connection list is cleared so only the stored pairs remain.
                a.Accuracy = rd.ReadReal(where, ad.ajm.uwl() + _cnt, a.Accuracy);
                int concnt = rd.ReadInteger(where, ad.ajm.uwm() + _cnt, 0);
                a.con.Clear();
                for (int j = 0; j < concnt; j++)
                {
                    a.con.Add(new Pair<double, double>(rd.ReadReal(where, ad.ajm.uwn() + _cnt + ad.ajm.fis() + j, 0.0), rd.ReadReal(where, ad.ajm.uwo() + _cnt + ad.ajm.fis() + j, 0.0)));
                }
                Advanced.Add(a);
            }

            // Ruled bevels
            int rcount = rd.ReadInteger(where,ad.ajm.uwp(), 0);
            // cnt2 advances with i, so keys use the same index the writer gave each ruled bevel.
            int cnt2 = 0;
            for (int i = 0; i < rcount; i++)
            {
                string _cnt = cnt2.ToString();

                double rbz1 = rd.ReadReal(where, ad.ajm.gbs() + _cnt, 0.0);
                double rbz2 = rd.ReadReal(where, ad.ajm.gbr() + _cnt, 0.0);
                int p1cnt = rd.ReadInteger(where, ad.ajm.uwq() + _cnt, 0);
                int p2cnt = rd.ReadInteger(where, ad.ajm.uwu() + _cnt, 0);
                Poly2d p1 = new Poly2d();
                for (int j = 0; j < p1cnt; j++)
                {
                    p1.Add(new PartPoint(rd.ReadReal(where, ad.ajm.uwr() + _cnt + ad.ajm.fis() + j, 0.0), 
                                         rd.ReadReal(where, ad.ajm.uws() + _cnt + ad.ajm.fis() + j, 0.0),
                                         rd.ReadReal(where, ad.ajm.uwt() + _cnt + ad.ajm.fis() + j, 0.0)));
                }

                Poly2d p2 = new Poly2d();
                for (int j = 0; j < p2cnt; j++)
                {
                    p2.Add(new PartPoint(rd.ReadReal(where, ad.ajm.uwv() + _cnt + ad.ajm.fis() + j, 0.0), rd.ReadReal(where, ad.ajm.uww() + _cnt + ad.ajm.fis() + j, 0.0),rd.ReadReal(where, ad.ajm.uwx() + _cnt + ad.ajm.fis() + j, 0.0)));
                }

                RuledBevel ruledbev = new RuledBevel(p1, p2, rbz1, rbz2);

                int concnt = rd.ReadInteger(where, ad.ajm.uwy() + _cnt, 0);
                ruledbev.con.Clear();
                for (int j = 0; j < concnt; j++)
                {
                    ruledbev.con.Add(new Pair<double, double>(rd.ReadReal(where, ad.ajm.uwz() + _cnt + ad.ajm.fis() + j, 0.0), rd.ReadReal(where, ad.ajm.uxa() + _cnt + ad.ajm.fis() + j, 0.0)));
                }
                // A ruled bevel is always left with at least two connection pairs. With fewer
                // stored, the list is reset to (0,0) and (1,1).
                if (ruledbev.con.Count < 2)
                {
                    ruledbev.con.Clear();
                    ruledbev.con.Add(new Pair<double, double>(0.0, 0.0));
                    ruledbev.con.Add(new Pair<double, double>(1.0, 1.0));
                }

                RuledBevels.Add(ruledbev);
                cnt2++;
            }
            
            // XDATA
            string xd = rd.ReadString(where, ad.ajm.uxb(), ad.ajm.dkb());
            if (xd != ad.ajm.dkb())
            {
                // Splitting gives alternating keys and values, and a trailing unpaired item is
                // ignored. For example, "a¤1¤b¤2¤" splits into five items, which gives two pairs
                // and drops the empty last one. A repeated key keeps its later value.
                List<string> xdv = new List<string>(xd.Split(new char[] { '¤' }));
                int xdvalid = xdv.Count / 2;
                if (xdvalid > 0)
                {
                    xdata = new Dictionary<string, string>();
                    for (int i = 0; i < xdvalid * 2; i += 2)
                    {
                        xdata[xdv[i]] = xdv[i + 1];
                    }
                }
            }
        }
        #endregion

        #region Drawing
        /// <summary>
        /// Draws a part in direct draw style.
        /// </summary>
        /// <param name="painter">The painter.</param>
        /// <param name="regdata">The regeneration data.</param>
        /// <param name="drawmode">The draw mode.</param>
        /// <param name="ghost">True if the part should be drawn transparent.</param>
        public void DirectDraw(Painter painter, RegenData regdata, DirectDrawMode drawmode, bool ghost, Material2 mat)
        {
            // Regenerate fills any empty caches first; everything drawn below comes from those
            // caches or straight from the part's fields.
            Regenerate(painter);

            // Void parts draw nothing at all, and Regenerate also builds nothing for them.
            if (VoidPart)
                return;

            // Ensures VisualBevel is built for the given material before it is drawn below.
            EntityPart.MakeSureVisualBevelExists(this, mat);

            // Skips drawing when the cached extents, transformed by the painter, are off screen.
            // The extents include outline, marks, inkjet, text and bevel paths.
            if (!DirectDrawUtil.IsTransformedRectangleVisible(painter, cached_extents))
                return;

            if (cached_geometry != null)
            {
                if (ghost)
                {
                    if (drawmode != DirectDrawMode.Selected)
                    {
                        // For ghosts, the fill uses color index 252 unless the part is selected.
                        // When selected, the color the caller already put on the painter is kept,
                        // and the same rule governs every color change below.
                        painter.Color = ColorUtil.DORROTRAIntToRGB(252);
                    }

                    if (regdata.Fill)
                        painter.RenderCompiledRegionT(cached_geometry);
                    else if (cached_original_path != null)
                        painter.DrawPathT(cached_original_path);

                }
                else
                {
                    if (drawmode != DirectDrawMode.Selected)
                    {
                        painter.Color = GetFillRGB();
                    }

                    // With fill on, the compiled region is rendered with a simple gradient. When
                    // TransparentParts is on, it is rendered at half opacity and the opacity is
                    // restored to 1.0 afterwards. Without fill, only the outline is drawn, in the
                    // fill color.
                    if (regdata.Fill)
                    {
                        // Transparent parts.
                        if (CoreAPI.SystemVariables.TransparentParts)
                        {
                            painter.Opacity = 0.5;
                        }
                        painter.SimpleGradient = true;
                        painter.RenderCompiledRegionT(cached_geometry);
                        painter.SimpleGradient = false;
                        if (CoreAPI.SystemVariables.TransparentParts)
                        {
                            painter.Opacity = 1.0;
                        }
                    }
                    else if (cached_original_path != null)
                        painter.DrawPathT(cached_original_path);
                }
            }

            // With fill on, the outline is drawn again over the fill in the border color, or color
            // index 159 for ghosts. Without fill, it was already drawn above.
            if (cached_original_path != null)
            {
                if (drawmode != DirectDrawMode.Selected)
                {
                    if (ghost)
                        painter.Color = ColorUtil.DORROTRAIntToRGB(159);
                    else
                        painter.Color = GetBorderColor();
                }
                if (regdata.Fill)
                    painter.DrawPathT(cached_original_path);
            }


            if (cached_other_objects != null)
            {
                if (drawmode != DirectDrawMode.Selected)
                {
                    painter.Color = ColorUtil.DORROTRAIntToRGB(CadColor.Magenta);
                }
                painter.DrawPathT(cached_other_objects);
            }


            if (cached_inkjet_objects != null)
            {
                if (drawmode != DirectDrawMode.Selected)
                {
                    // Inkjet marks use color index 51 when the current machine has an inkjet, and
                    // magenta otherwise; cached_have_inkjet is set in Regenerate.
                    painter.Color = ColorUtil.DORROTRAIntToRGB(cached_have_inkjet ? 51 : CadColor.Magenta);
                }
                painter.DrawPathT(cached_inkjet_objects);
            }

            if (cached_parttext != null && !ghost)
            {
                if (drawmode != DirectDrawMode.Selected)
                {
                    painter.Color = ColorUtil.DORROTRAIntToRGB(CoreAPI.SystemVariables.PartTextColor);
                }
                // A positive NameCount is printed in place of the name, so NameCount 3 prints "3".
                // The text is drawn live at NamePos; cached_parttext only decides whether it is
                // drawn and adds to the extents.
                string print_name = NameCount > 0 ? NameCount.ToString() : Name;
                painter.Font = CoreAPI.SystemVariables.PartTextFont;
                painter.DrawTextT(print_name, NamePos.x, NamePos.y, NameHeight, NameRot, TextAlign.MiddleCenter);
            }

            foreach (Entity ent in AttachedObjects)
            {
                ent.SetDirectPainterAttribs(painter, regdata, drawmode);
                ent.DirectDraw(painter, regdata, drawmode, CoreAPI.CurrentDrawing);
            }

            if (VisualBevel != null)
            {
                painter.Color = ColorUtil.DORROTRAIntToRGB(119);
                foreach (Arc2d arc in VisualBevel)
                {
                    // Visual bevel arcs tagged 1 are dashed and all others solid. The line style
                    // is set back to solid after the loop so later drawing isn't dashed.
                    if ((int)arc.Tag == 1)
                        painter.LineStyle = LineStyle.Dashed;
                    else
                        painter.LineStyle = LineStyle.Solid;

                    painter.DrawArcT(arc.X1,
                        arc.Y1,
                        arc.X2,
                        arc.Y2,
                        arc.Bulge);
                }
                painter.LineStyle = LineStyle.Solid;
            }

            // Ruled bevel paths use color index 119, or 252 for ghosts, unless the part is
            // selected.
            if (drawmode != DirectDrawMode.Selected )
            {
                painter.Color = ColorUtil.DORROTRAIntToRGB(119);
                if (ghost)
                    painter.Color = ColorUtil.DORROTRAIntToRGB(252);
            }
            else if (VoidPart)
                painter.Color = 16711680;

            foreach (RuledBevel rb in RuledBevels)
            {
                GFXPath path = rb.GetPath;
                if (path != null)
                    painter.DrawPathT(path);
            }
        }

        /// <summary>
        /// With a part color and ColoredParts on, the border is that color lightened by 0.4 when
        /// the foreground color is light, or darkened by 0.4 otherwise, so it stands apart from the
        /// fill. Otherwise it uses color index 159.
        /// </summary>
        public int GetBorderColor()
        {
            if (PartColor.HasValue && CoreAPI.SystemVariables.ColoredParts)
            {
                if (ColorUtil.IsLightColor(ColorUtil.DORROTRAIntToRGB(CadColor.Foreground)))
                    return ColorUtil.ColorToRGB(ColorUtil.ChangeColorBrightness((Color)PartColor, 0.4));
                else
                    return ColorUtil.ColorToRGB(ColorUtil.ChangeColorBrightness((Color)PartColor, -0.4));
            }
            else
                return ColorUtil.DORROTRAIntToRGB(159);
        }
        /// <summary>
        /// Regenerate graphics paths.
        /// </summary>
        private void Regenerate(Painter painter)
        {
            // Each cache is built only while it is null, so changes to the part show only after
            // Uncache clears them.
            if (isRegenerated) return;
            if (VoidPart) return;

            // The outline path comes from Original, not from the optimized Geometry.
            if (cached_original_path == null && Original!=null)
                cached_original_path = Original.ToPath();
            if (cached_geometry == null && Geometry != null && Geometry.Count > 0)
            {
                Region2d reg= new Region2d();
                foreach (PartPoly pp in Geometry)
                {
                    reg.AddRaw(pp.ToPoly());
                }
                // Geometry contours are added raw into one region and compiled by the painter. The
                // compiled region is disposed again in Uncache.
                cached_geometry = painter.CompileRegion(reg, true);
            }

            if (cached_other_objects == null && OtherObjects != null && OtherObjects.Count > 0)
            {
                Region2d reg = new Region2d();
                Region2d reg2 = new Region2d();
                foreach (PartPoly pp in OtherObjects)
                {
                    // Inkjet contours go to their own path. The machine is looked up once, when
                    // the first inkjet contour is met, to set cached_have_inkjet.
                    if (pp.IsInkjet)
                    {
                        if (reg2.Count == 0)
                        {
                            Material2 prestartmatmac;
                            Machine2 prestartmatmacmac;
                            CamAPI.GetMatMacOrDefault(out prestartmatmac,out prestartmatmacmac);
                            cached_have_inkjet = prestartmatmacmac.HasInkJet;
                        }
                        reg2.AddRaw(pp.ToPoly());
                    }
                    else
                        reg.AddRaw(pp.ToPoly());
                }
                if (reg.Count > 0)
                    cached_other_objects = reg.ToPath();
                else
                    cached_other_objects = null;
                if (reg2.Count > 0)
                    cached_inkjet_objects = reg2.ToPath();
                else
                    cached_inkjet_objects = null;
            }

            // The name is turned into an outline path only when it is visible and taller than 0.
            // The path is centered on NamePos in both directions and is used for the extents.
            if (cached_parttext == null && NameVisible && NameHeight > 0.0)
            {
                string print_name = NameCount > 0 ? NameCount.ToString() : Name;
                Point2d pt = new Point2d(NamePos);
                EntityText et = new EntityText(ad.ajm.uxf(), print_name, pt, NameRot, NameHeight);
                et.XJustify = TextJustify.Center;
                et.YJustify = TextJustify.Center;
                cached_parttext = et.ToRegion().ToPath();
            }

            #region Extents

            // The extents are the union of every cached path, the visual bevel arcs and the ruled
            // bevel paths. They are built once until Uncache sets them back to null.
            if (cached_extents == null)
            {
                cached_extents = new Rectangle2();
                // Fetching extents.
                if (cached_original_path != null)
                {
                    Rectangle2 ext = cached_original_path.Extents;
                    cached_extents.Append(ext.XMin, ext.YMin, ext.XMax, ext.YMax);
                }
                if (cached_other_objects != null)
                {
                    Rectangle2 ext = cached_other_objects.Extents;
                    cached_extents.Append(ext.XMin, ext.YMin, ext.XMax, ext.YMax);
                }
                if (cached_inkjet_objects != null)
                {
                    Rectangle2 ext = cached_inkjet_objects.Extents;
                    cached_extents.Append(ext.XMin, ext.YMin, ext.XMax, ext.YMax);
                }
                if (cached_parttext != null)
                {
                    Rectangle2 ext = cached_parttext.Extents;
                    cached_extents.Append(ext.XMin, ext.YMin, ext.XMax, ext.YMax);
                }
                if (VisualBevel != null)
                {
                    foreach (Arc2d arc in VisualBevel)
                    {
                        Extents2d ext = arc.Extents;
                        cached_extents.Append(ext.Left, ext.Bottom, ext.Right, ext.Top);
                    }
                }

                foreach (RuledBevel rb in RuledBevels)
                {
                    GFXPath path = rb.GetPath;
                    if (path != null)
                    {
                        Rectangle2 ext = path.Extents;
                        cached_extents.Append(ext.XMin, ext.YMin, ext.XMax, ext.YMax);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Clears the cached graphics so they are rebuilt on the next draw.
        /// </summary>
        public void Uncache()
        {
            // The compiled region is disposed before being dropped; the other caches are plain
            // references. VisualBevel is cleared too, so it is rebuilt on the next draw, and the
            // docked browser is told the part changed.
            if (cached_geometry != null)
            { 
                cached_geometry.Dispose();
                cached_geometry = null;
            }
            cached_original_path = null;
            cached_other_objects = null;
            cached_inkjet_objects = null;
            cached_parttext = null;
            cached_extents = null;
            VisualBevel = null;
            isRegenerated = false;
            DockedBrowser.TriggerOnPartChange(this);
        }

        /// <summary>
        /// Gets fill color for part.
        /// </summary>
        /// <returns></returns>
        public int GetFillRGB()
        {
            // Order of precedence: a part color when ColoredParts is on, then color index 43 for
            // parts carrying 5X bevel data, then 117 for a negative DBID and 173 for all others.
            if (PartColor.HasValue && CoreAPI.SystemVariables.ColoredParts)
                return ColorUtil.ColorToRGB(PartColor.Value);
            if (Bev5XData != null)
                return ColorUtil.DORROTRAIntToRGB(43);
            if (DBID < 0)
                return ColorUtil.DORROTRAIntToRGB(117);
            else
                return ColorUtil.DORROTRAIntToRGB(173);
        }
        #endregion

        /// <summary>
        /// Checks run in order and the first match wins. Directional comes first, then Straight
        /// when neither height is positive.
        /// </summary>
        public static BevelType GetBevelType(ChamferInfo ch, double thickness)
        {
            if (ch.Directional)
                return BevelType.Directional;

            if (ch.HeightBottom <= 0.0 && ch.HeightTop <= 0.0)
                return BevelType.Straight;

            // Both angles and heights positive: X when the two heights reach the thickness, K
            // otherwise. For thickness 10, heights 6 and 5 give X, while 3 and 3 give K.
            if (ch.AngleTop > 0.0 && ch.AngleBottom > 0.0 && ch.HeightBottom > 0.0 && ch.HeightTop > 0.0)
            {
                if (ch.HeightTop + ch.HeightBottom >= thickness)
                    return BevelType.X;
                else
                    return BevelType.K;
            }

            // Heights are compared against the thickness within 1e-6. With thickness 10, a top
            // height of 10 gives VDS and a bottom height of 10 gives VAS, while a top of 4 gives
            // YDS. The top checks come before the bottom ones.
            if (ch.HeightTop >= thickness - 1e-6)
                return BevelType.VDS;

            if (ch.HeightBottom >= thickness - 1e-6)
                return BevelType.VAS;

            if (ch.HeightTop > 0.0 && ch.HeightTop < thickness)
                return BevelType.YDS;

            if (ch.HeightBottom > 0.0 && ch.HeightBottom < thickness)
                return BevelType.YAS;

            return BevelType.Straight;
        }

        /// <summary>
        /// Update bevel information according to new thickness.
        /// </summary>
        /// <param name="thick">The thickness.</param>
        public void UpdateBevel(double thick, double newthick)
        {
            // A non-positive old thickness leaves everything unchanged, since heights are scaled
            // by division through it.
            if (thick <= 0.0) return;
            foreach (PartPoly pp in Geometry)
            {
                for (int i = 0; i < pp.NodeCount; i++)
                {
                    // VAS edges get their bottom height set to the new thickness, and the bevel
                    // type whose value is 0 gets its top height set to it.
                    BevelType bctype = GetBevelType(pp[i].Chamfer, thick);
                    if (bctype == BevelType.VAS)
                        pp[i].Chamfer.HeightBottom = newthick;
                    else if ((int)bctype == 0)
                        pp[i].Chamfer.HeightTop = newthick;

                    // When the heights add up to more than the new thickness, they are scaled in
                    // proportion to fill it exactly. For old 10, new 8, top 6 and bottom 4: the
                    // ratios 0.6 and 0.4 give 4.8 and 3.2.
                    if (pp[i].Chamfer.HeightTop + pp[i].Chamfer.HeightBottom > newthick)
                    {
                        double tp = pp[i].Chamfer.HeightTop / thick;
                        double bp = pp[i].Chamfer.HeightBottom / thick;

                        double div = tp + bp;
                        tp = tp / div;
                        bp = bp / div;

                        pp[i].Chamfer.HeightTop = tp * newthick;
                        pp[i].Chamfer.HeightBottom = bp * newthick;
                    }
                }
            }
            foreach (RuledBevel rb in RuledBevels)
            {
                // Every ruled bevel is recalculated for the new thickness with 0.01 passed as the
                // second argument.
                rb.Calculate(newthick,0.01);
            }
        }

        internal void SetAttribute(string name, object value)
        {
            // Blank names and null values are ignored. The dictionary is created on first use.
            if (string.IsNullOrWhiteSpace(name)) return;
            if (value == null) return;
            if (xdata == null)
                xdata = new Dictionary<string, string>();
            // Doubles are stored with the invariant culture, so 1.5 is saved as "1.5" whatever the
            // machine's locale. Other values are stored through ToString.
            if (value is double)
                xdata[name] = ((double)value).ToString(CultureInfo.InvariantCulture);
            else
                xdata[name] = value.ToString();
        }

        internal object GetAttribute(string name)
        {
            // Returns the stored string, or null when there is no xdata or no such key.
            if (xdata != null && xdata.ContainsKey(name)) return xdata[name];
            return null;
        }

        internal void WriteInfo()
        {
            // Writes the optimize diameter as a formatted distance, then one "key: value" line per
            // xdata entry.
            CoreAPI.WriteInfoLine("OD: " + Format.DistToString(CoreAPI.CurrentDrawing,OptimizeDiameter,true,true));
            if (xdata != null)
            {
                foreach (var kvp in xdata)
                {
                    CoreAPI.WriteInfoLine(kvp.Key + ": " + kvp.Value);
                }
            }
        }

        internal virtual void ApplyMirrorY()
        {
            // Both flags are toggled, so applying this twice restores them.
            Bev5XMirror = !Bev5XMirror;
            Mirror = !Mirror;
            // Mirroring about the line through (0,0) and (1,0), the x axis, so every y coordinate
            // changes sign.
            Matrix2d m = Matrix2d.CreateMirroring(new Point2d(0.0, 0.0), new Point2d(1.0, 0.0));
            foreach (PartPoly pp in Geometry)
            {
                pp.Transform(m);
                // Mirroring reverses orientation, so each Geometry contour is reversed to keep its
                // original direction. OtherObjects are transformed but not reversed.
                pp.Reverse();
            }
            foreach (PartPoly pp in OtherObjects)
            {
                pp.Transform(m);
            }
            foreach (Entity ent in AttachedObjects)
            {
                if (ent is EntityText)
                {
                    EntityText et = ent as EntityText;
                    et.Transform(m);
                    // Text is mirrored once with the part and then again about a line through its
                    // own center along its angle. The two reflections combined leave the text
                    // readable rather than mirror-written.
                    Point2d center = et.Extents.Center;
                    Point2d point2 = center.Polar(et.Angle, 1.0);
                    et.Transform(Matrix2d.CreateMirroring(center,point2));
                }
                else
                    ent.Transform(m);
            }
            foreach (AdvancedBevel a in Advanced)
            {
                // The top fraction is flipped to 1 - tp, so 0.3 becomes 0.7, and tl changes sign.
                a.tp = 1.0 - a.tp;
                a.tl *= -1.0;
            }
            // Original is mirrored and its contours reversed in the same way as Geometry.
            Original.Transform(m);
            Original.ReversePolys();
        }

        internal bool Is3D5X()
        {
            // A part counts as 5X whenever it carries raw bevel data, whatever the other bevel
            // settings are.
            return Bev5XData != null;
        }
    }
}
