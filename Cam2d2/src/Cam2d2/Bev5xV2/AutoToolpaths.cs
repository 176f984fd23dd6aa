/*
 * Builds 5-axis cutting toolpaths automatically from flat curves in the viewport. Auto reads the
 * dialog settings into static fields, and ExtractPolys then groups the flat curves by Z height.
 * ExtractContours turns each height group into closed contours, ordered from the highest level
 * down. CutContours pairs each contour with a lower contour through the connection segments, using
 * FindConnectedContour. For each pair it creates a toolpath, with AutoLeadsAndKerf choosing its
 * kerf side and lead vectors, and CheckFixed and CheckVariable choosing between fixed, dynamic and
 * ruled cutting.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using GuppyGUI;
using DALVEREX;
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

namespace Cam2d2.Bev5xV2
{
    class AutoToolpaths
    {
        /// <summary>
        /// These settings are filled by AutoForm.Apply in Auto and read later by CutContours, so
        /// they only hold meaningful values after a run of Auto has passed the dialog.
        /// </summary>
        private static PiercingType Piercing;
        private static Quality Quality, QualityInternal;
        private static bool TiltedPiercing;
        private static double LeadinLength, LeadoutLength, Overcut;
        /// <summary>
        /// SortLevel reads this to decide whether holes, outer contours or both are kept.
        /// </summary>
        public static int ContourMode;
        /// <summary>
        /// When set, the 5-axis fixed/dynamic search is skipped and toolpaths keep the ruled cut
        /// type.
        /// </summary>
        private static bool Ruled;



        /// <summary>
        /// This is created in Auto and used by CollectTopBot to show the number of contours still
        /// to pair, so CollectTopBot needs Auto to have run first.
        /// </summary>
        private static GuppyGUI.Window info2;

        /// <summary>
        /// This is refreshed at the start of each Auto run and decides in CutContours whether the
        /// 5-axis cut types are tried.
        /// </summary>
        private static bool hascam5x;

        [Command("AutoToolPath")]
        public static void Auto()
        {
            hascam5x = BevAPI.HasCAM5X();


            BevAPI.SetCommand(DALVEREX.DORROTRA.LTF.Auto);
            // A cancelled dialog returns before the wait window exists, so nothing needs to be
            // disposed on that path.
            if (!AutoForm.Apply(out Piercing, out Quality, out QualityInternal, out TiltedPiercing, out LeadinLength, out LeadoutLength, out Overcut, out ContourMode, out Ruled))
                return;

            info2 = BevAPI.ShowNonModalInfo(DALVEREX.DORROTRA.LTF.Working, DALVEREX.DORROTRA.LTF.Wait);

            List<EntityContour> selcnts = new List<EntityContour>();

            
            // 1. Extract selected polyline-curves, if none selected, use all polylines 
            foreach (var e in BevAPI.Viewport.Entities)
                if (e is EntityContour && e.Selected)
                    selcnts.Add(e as EntityContour);

            var cv = new List<ICurve>();
            // With no selected contours, every curve from BevAPI is used; otherwise only the
            // pieces of the selected contours are used.
            if (selcnts.Count <= 0)
            {
                cv = BevAPI.GetAllCurves(true, true);
            }
            else
            {
                foreach (var ent in selcnts)
                {
                    cv.AddRange(ent.GetIndividualCurves());
                    // The selected contours are taken out of the viewport because their rebuilt
                    // closed versions are added back below.
                    BevAPI.Viewport.Remove(ent);
                }
                
            }
        
            
            Dictionary<double, List<Poly2d>> dicPoly = new Dictionary<double, List<Poly2d>>();

            // After this call, dicPoly maps each snapped Z height to the 2D polylines found at
            // that height.
            ExtractPolys(cv, dicPoly);

            // 2. Extract/Create closed contours
            List<EntityContour> closedcnts = ExtractContours(dicPoly);

            

            // ArcFit runs on each contour in parallel, and the loop below only starts once all of
            // them have finished.
            Parallel.ForEach(closedcnts, ee => ee.ArcFit(0.0001));

            foreach (var ecnt in closedcnts)
            {
                // The regen tolerance is a fifth of the viewport's visual deviation, so the blue
                // contours are drawn finer than the default.
                ecnt.Regen(BevAPI.Viewport.GetVisualRefinementDeviation() * .2);
                ecnt.LineWeight = 2; ecnt.LineWeightMethod = colorMethodType.byLayer;
                BevAPI.Viewport.Add(ecnt, System.Drawing.Color.Blue, false);
            }

           
            // Only non-empty lists reach CutContours, which reads cntrs[0] without checking.
            if (closedcnts.Count > 0)
                CutContours(closedcnts);

            info2.Dispose();
        }
        /// <summary>
        /// Repeatedly takes the first contour as the top and searches the grid near it for a bottom
        /// contour, then returns the matched pairs. The list is emptied as it goes, and a top
        /// contour that finds no bottom is dropped without being paired.
        /// </summary>
        private static List<Pair<EntityContour, EntityContour>> CollectTopBot(List<EntityContour> cntrs, GeometryGrid3d<AutoGridObj> grid)
        {
            List<Pair<EntityContour, EntityContour>> pairs = new List<Pair<EntityContour, EntityContour>>();

            while (cntrs.Count > 0)
            {
                info2.Caption = cntrs.Count.ToString(); info2.Refresh();
                var cont = cntrs[0];
                cntrs.RemoveAt(0);

                // Get 3d-extents of contour, and offset by one unit ( 1mm ) this is to improve accuracy when mean distance or extended extents are computed.
                var ex = new Extents3d(cont.BoxMin.X, cont.BoxMin.Y, cont.BoxMin.Z, cont.BoxMax.X, cont.BoxMax.Y, cont.BoxMax.Z);
                ex.Offset(1);
                List<Segment3D> connections = new List<Segment3D>();

                Extents3d objExt = new Extents3d(ex);
                // Only the segment objects are gathered here, and the search box grows to cover
                // each of them so that their far ends are included.
                foreach (var obj in grid.Collect(ex))
                {
                    if (obj.s == null)
                        continue;
                    
                    objExt.Append(obj.Extents);
                    connections.Add(obj.s);
                }

                List<EntityContour> connect = new List<EntityContour>();
                // The box is grown once more, so that contours touching the far ends of the
                // segments fall inside it.
                objExt.Offset(1);

                // Now collect all contours within the crudely extended extent of the starte extent
                foreach (var obj in grid.Collect(objExt))
                {
                    if (obj.c == null)
                        continue;
                    // Contours that were already used as a top or a bottom are no longer in cntrs,
                    // so they are skipped here.
                    if (cntrs.Contains(obj.c))
                        connect.Add(obj.c);
                }


                // Find bottom contour that have same connectionline
                var bot = FindConnectedContour(cont, connections, connect);
                if (bot != null)
                {
                    cntrs.Remove(bot); // Remove the contour from the list of potential connecting contours (Top contour is already removed in while loop)
                    pairs.Add(new Pair<EntityContour, EntityContour>(cont, bot));
                }
            }

            

            return pairs;
        }
        /// <summary>
        /// Takes contours from the front of the list, finds a lower contour for each through the
        /// connection segments, and adds a toolpath to the viewport for every pair it finds. The
        /// list is emptied as it goes. The triangle grid built here is handed to AutoLeadsAndKerf
        /// to tell material from open space.
        /// </summary>
        private static void CutContours(List<EntityContour> cntrs)
        {
           
            List<Segment3D> connections = BevAPI.CollectConnectionSegments();
            EntityRapid rap = BevAPI.GetRapids();

            Extents3d tbb;
            GeometryGrid3d<Triangle3d> trigrid = BevAPI.CollectTriangles(out tbb, null, 20);

            List<EntityContour> tbpoints = new List<EntityContour>();
            List<EntityToolPath> eps = new List<EntityToolPath>();

            Material2 bas; Machine2 mac;

            CamAPI.GetMatMacOrDefault(out bas, out mac);


            int n = 1;

            // Use the start height of the first contour as pierce height
            double pierceHeight = cntrs[0].StartPoint.Z;
            
            // When the list comes from ExtractContours it is ordered highest level first, so
            // pierceHeight is the Z of the top level.
            while (cntrs.Count > 0)
            {

                var upperContour = cntrs[0];
                cntrs.RemoveAt(0);

                // The lower contour is left in cntrs, so it later gets its own turn as an upper
                // contour and only yields a toolpath if a connection leads further down from it.
                var lowerContour = FindConnectedContour(upperContour, connections, cntrs);

                if (lowerContour != null)
                {
                    Poly2d p2d = upperContour.ToPoly2d();
                    p2d.Closed = true;
                    ToolPathSettings s = new ToolPathSettings();
                    // Defaults are loaded first so that the explicit values below override them.
                    s.SetSuperDefault();
                    s.LoadDefault();
                    
                    s.TACOn = false;
                    s.VOCOn = false;
                    s.LAGOn = false;
                    s.NoSpeedRamping = false;
                    s.CutType = CuttingType.Ruled;
                    s.Engagement.Mode = EngagementType.TopToBottom;

                    s.ToolPos.Position = ToolPosType.Fixed;
                    s.ToolPos.FixedOffset = pierceHeight;
                    
                    s.Piercing = Piercing;
                    // Quality is for outer contours (counter clockwise), and QualityInternal is for
                    // holes.
                    s.Quality = p2d.Direction == DALVEREX.Genamo.Direction.Left ? Quality : QualityInternal;
                    s.TiltedPiercing = TiltedPiercing;

                    s.Overcut = Overcut;
                    // Overcut is switched on only for a non-zero length, so an Overcut of 0
                    // disables it.
                    s.UseOvercut = Overcut != 0;

                    s.Leads.Leadin = LeadinLength;
                    s.Leads.Leadout = LeadoutLength;

                    EntityContour sub = new EntityContour(upperContour);
                   
                    // The copy is closed once with a 0.01 tolerance before its longest edge is
                    // measured.
                    BevAPI.CloseCurve(sub, 0.01);


                    // Start the contour at the middle of its longest edge
                    sub = sub.SetStart(sub.ParamAtMidOfLongestEdge());

                    // The contour is closed again after the start shift, and then regenerated so
                    // that its tangents and vertices match the new start.
                    BevAPI.CloseCurve(sub, 0.01);
                    sub.Regen(0.1);

                    // This sets the kerf side and lead vectors in s before the toolpath is created
                    // from it.
                    AutoLeadsAndKerf(sub, s, trigrid);

                    EntityToolPath ep = EntityToolPath.Create("Test" + (n).ToString(), sub, upperContour, lowerContour, s);
                    // Tries a single fixed tool vector first, then dynamic tilting, and falls back
                    // to a ruled top-to-bottom cut if the dynamic path leaves the ruled endpoints.
                    if (hascam5x && !Ruled)
                    {
                        ep.Settings.Engagement.Mode = EngagementType.ToolToPlane;
                        List<List<Line>> ruled;
                        // The tool-to-plane lines are kept in ruled, because the dynamic result is
                        // compared against them below.
                        if (CheckFixed(ruled = ep.Recalculate(false), out Vector3D VEC))
                        {
                            ep.Settings.CutType = CuttingType.Fixed;
                            ep.Settings.FixedVector = VEC;
                            ep.Recalculate(false);
                        }
                        else
                        {
                            // The dynamic connections are rebuilt from copies of the ruled ones
                            // with their Ruled flag cleared.
                            ep.Settings.CutType = CuttingType.Dynamic;

                            ToolPathBlock block = ep.GetBlock();
                            block.ConnectionsDynamic.Clear();

                            foreach (var connth in block.ConnectionsRuled)
                            {
                                ConnectionVector clo = new ConnectionVector(connth);
                                clo.Ruled = false;
                                block.ConnectionsDynamic.Add(clo);
                            }

                            var dyn = ep.Recalculate(false);

                            // If any dynamic endpoint lies more than 0.1 away from the polyline of
                            // the ruled endpoints, the cut reverts to ruled.
                            if (!CheckVariable(ruled, dyn))
                            {
                                // This sets the mode on ep.Settings, which the toolpath uses.
                                ep.Settings.Engagement.Mode = EngagementType.TopToBottom;
                                ep.Settings.CutType = CuttingType.Ruled;
                                ep.Recalculate(false);
                            }
                        }
                    }
                    // Without 5-axis capability, every toolpath is switched to a fixed cut type.
                    if(!hascam5x)
                    {
                        ep.Settings.CutType = CuttingType.Fixed;              
                    }

                    n++;
                    BevAPI.Viewport.Add(ep, false);
                    eps.Add(ep);
                    // The rapid entity is created only once, and only when BevAPI.GetRapids
                    // returned null.
                    if (rap == null)
                    {
                        rap = EntityRapid.Create();
                        BevAPI.Viewport.Add(rap, false);
                    }
                

                    BevAPI.UpdateRapids();
                }

                

                

            }

            // The final regen and rapid update cover all the toolpaths added in the loop.
            BevAPI.Viewport.Entities.Regen();
            BevAPI.UpdateRapids();

        }

        /// <summary>
        /// Joins the endpoints of all the ruled lines, in order, into one polyline, then checks
        /// that every endpoint of the variable lines lies within 0.1 of it. An empty variable list
        /// returns true.
        /// </summary>
        private static bool CheckVariable(List<List<Line>> ruled, List<List<Line>> variable)
        {
            List<Point3D> pts = new List<Point3D>();
            foreach (var lst in ruled)
            {
                foreach (var f in lst)
                {
                    pts.Add(f.EndPoint);
                }   
            }
            LinearPath lp = new LinearPath(pts);

            foreach (var lst in variable)
            {
                foreach (var f in lst)
                {
                    lp.ClosestPointTo(f.EndPoint, out double d);                    
                    // For example, an endpoint 0.05 off the polyline passes, while one 0.2 off
                    // makes the method return false at once.
                    if (lp.PointAt(d).DistanceTo(f.EndPoint) > .1)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Takes the direction of the first line as the reference and returns false as soon as any
        /// line's direction differs from it by more than 0.1 degree. Reversed directions count as
        /// 180 degrees apart. With no lines at all it returns true and leaves dir null.
        /// </summary>
        private static bool CheckFixed(List<List<Line>> llines, out Vector3D dir)
        {
            dir = null;
            foreach (var lst in llines)
            {
                foreach (var f in lst)
                {
                    // The first line's direction becomes the reference, so it is compared with
                    // itself and always passes.
                    if (dir == null)
                        dir = f.Direction;

                    Vector3D a = new Vector3D(dir);
                    Vector3D b = new Vector3D(f.Direction);
                    a.Normalize();
                    b.Normalize();
                    if (Vector3D.AngleBetween(a, b) > 0.0017453292519943296) // 0.1 degree
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gives each toolpath a Position index from the order of its lead-in points after
        /// BevAPI.SortLeftRight. Toolpaths are looked up by their lead-in point, so two toolpaths
        /// with the same lead-in point share one dictionary entry.
        /// </summary>
        private static void SortToolpaths(List<EntityToolPath> tps)
        {
            List<Pair<Point3D,Point3D>> origin = new List<Pair<Point3D, Point3D>>();

            Dictionary<Point3D, EntityToolPath> dic = new Dictionary<Point3D, EntityToolPath>();

            foreach (var p in tps)
            {
                Point3D pos = p.LeadinPos();
                Point3D neg = p.LeadoutPos();

                origin.Add(new Pair<Point3D,Point3D>(pos,neg));

                dic[pos] = p;
            }

            BevAPI.SortLeftRight(origin);
            // origin[i].First is the lead-in point, which maps back to its toolpath through dic.
            for (int i = 0; i < origin.Count; i++)
                dic[origin[i].First].Position = i;
        }

        /// <summary>
        /// Chooses kerf side and lead vectors from the distances to nearby triangles
        /// </summary>
        private static void AutoLeadsAndKerf(EntityContour sub, ToolPathSettings s, GeometryGrid3d<Triangle3d> grid)
        {
            // Flat mode replaces the fitted plane with a horizontal plane through the start point.
            devDept.Geometry.Plane p = BevAPI.FindBestPlane(new List<Point3D>(sub.Vertices));
            if (BevAPI.MainForm.FlatMode)
                p = new devDept.Geometry.Plane(sub.StartPoint, Vector3D.AxisZ);


            // Always has upwards-pointing leads
            if (p.AxisZ.Z < 0) p.Flip();

    

            s.Leads.LeadinPlane = (devDept.Geometry.Plane)p.Clone();
            s.Leads.LeadoutPlane = (devDept.Geometry.Plane)p.Clone();

            var tn = sub.StartTangent;
            
            

            // left and right are opposite perpendiculars to the start tangent within the lead
            // plane, and neg points backwards along the tangent.
            var left = Vector3D.Cross(tn, p.AxisZ);
            var right = Vector3D.Cross(p.AxisZ, tn);
            var neg = new Vector3D(tn);
            neg.Negate();

            // Three test points are placed beside and behind the start point, and their distance
            // to the surrounding triangles shows which side is open.
            Point3D refpp = sub.StartPoint + left, refpn = sub.StartPoint + right, refpi = sub.StartPoint + neg;

            var ipp = new Point3d((refpp.X), (refpp.Y), (refpp.Z));
            var ipn = new Point3d((refpn.X), (refpn.Y), (refpn.Z));
            var ipi = new Point3d((refpi.X), (refpi.Y), (refpi.Z));

            double distPP = double.MaxValue;
            double distPN = double.MaxValue;
            double distPI = double.MaxValue;

            // Only triangles in the grid cells around the start point (the extents built from it
            // with 10) are measured. With none found, all three distances stay at double.MaxValue.
            Extents3d e = new Extents3d(new Point3d(sub.StartPoint.X, sub.StartPoint.Y, sub.StartPoint.Z), 10);

            foreach (var v in grid.Collect(e))
            {
                double v0 = v.Distance(ipp);
                double v1 = v.Distance(ipn);
                double v2 = v.Distance(ipi);
                if (v0 < distPP) distPP = v0;
                if (v1 < distPN) distPN = v1;
                if (v2 < distPI) distPI = v2;
            }

            // This bias of 0.1 favours the tangential lead-in when behind is about as open as a
            // side. For example, distPP=2, distPN=5, distPI=1 gives 1.1 < 2, so this case is
            // skipped and the code goes on to kerf Left. With no triangles, MaxValue + 0.1 is
            // still MaxValue, so this first case is chosen and ties give kerf Right.
            distPI += .1;
            
            // Here the lead-in runs back along the tangent, the lead-out follows the end tangent,
            // and the kerf goes to the side with the closer triangles.
            if (distPI >= distPP && distPI >= distPN)
            {
                if (distPP < distPN)
                    s.Kerf = KerfType.Left;
                else
                    s.Kerf = KerfType.Right;

                left = new Vector3D(neg);
                right = new Vector3D(sub.EndTangent);

                left.Length = s.Leads.Leadin;
                right.Length = s.Leads.Leadout;
                s.Leads.LeadinVector = left;
                s.Leads.LeadoutVector = right;
            }
            else if (distPP < distPN)
            {
                // Both leads use the right direction, with the lead-in length and the lead-out
                // length respectively.
                s.Kerf = KerfType.Left;

                left = new Vector3D(right);
                right.Length = s.Leads.Leadin;
                s.Leads.LeadinVector = right;
                left.Length = s.Leads.Leadout;
                s.Leads.LeadoutVector = left;
            }
            else
            {
                // Both leads use the left direction.
                s.Kerf = KerfType.Right;

                right = new Vector3D(left);
                left.Length = s.Leads.Leadin;
                s.Leads.LeadinVector = left;
                right.Length = s.Leads.Leadout;
                s.Leads.LeadoutVector = right;
            }

        }


        /// <summary>
        /// Among the connection segments whose P0 lies within 0.01 of top, finds the other contours
        /// that pass within 0.01 of the segment's P1. It returns the one whose segment is closest
        /// to vertical, or null when no segment touches both contours.
        /// </summary>
        private static EntityContour FindConnectedContour(EntityContour top, List<Segment3D> cons, List<EntityContour> cntrs)
        {
            // 361 degrees is above any angle AngleBetween can return, so the first matching
            // contour is always accepted.
            double minangle = 361 * BevAPI.DegToRad;
            EntityContour b = null;


            foreach (var con in cons)
            {
                top.ClosestPointTo(con.P0, out double param);
                Point3D match = top.PointAt(param);
                if (con.P0.DistanceTo(match) < .01) // tolerance
                    foreach (var lowerContour in cntrs) // This has to be the checked last since it's the full-collection of other contours
                    {
                        if (lowerContour == top)
                            continue;

                        lowerContour.ClosestPointTo(con.P1, out param);
                        match = lowerContour.PointAt(param);


                        if (con.P1.DistanceTo(match) < .01)
                        {
                            // The vector runs from the lower point up to the top point, so a
                            // vertical connection measures 0 against +Z.
                            Vector3D v = new Vector3D(con.P1, con.P0);
                            v.Normalize();
                            double angle = Vector3D.AngleBetween(Vector3D.AxisZ, v);

                            if (angle < minangle)
                            {
                                minangle = angle;
                                b = lowerContour;
                            }
                        }
                    }
            }

            return b;
        }



        /// <summary>
        /// For each height, joins that level's polylines with a 0.05 tolerance and keeps the closed
        /// ones with an area above 0.1. Levels that end up empty are dropped. The remaining levels
        /// are ordered by SortLevel and then from highest Z to lowest, and each level is placed on
        /// an XY plane at its height. Only composite curves become contours.
        /// </summary>
        public static List<EntityContour> ExtractContours(Dictionary<double, List<Poly2d>> dict)
        {
            List<EntityContour> cnts = new List<EntityContour>();

            List<Pair<double, Region2d>> pindicators = new List<Pair<double, Region2d>>();

            foreach (var d in dict.Keys)
            {
                var polys = dict[d];
                Region2d final;
                Join2d j2d = new Join2d();
                foreach (var p in polys)
                    j2d.Add(p);

                Region2d outj2d = j2d.Compute(0.05);

                final = new Region2d();

                foreach (var p2 in outj2d)
                {
                    if (p2.Closed)
                        if (p2.Area > 0.1) // Filter out crudeness
                            final.Add(p2);
                }

                final.Clean(0.0001);
                final.RemoveEmptyPolys();
                final.Normalize();
                if (final.Count > 0)
                    pindicators.Add(new Pair<double, Region2d>(d, final));
            }

            foreach(var p in pindicators)
                p.Second = SortLevel(p.Second);
            
            // The comparison is b against a, so the list is sorted in descending height.
            pindicators.Sort(
                    delegate (Pair<double, Region2d> a, Pair<double, Region2d> b)
                    {
                        return b.First.CompareTo(a.First);
                    } // sort by height
                );

            

            foreach(var pin in pindicators)
            {
                double d = pin.First;
                Region2d final = pin.Second;
                if (final.Count > 0)
                {


                    devDept.Geometry.Plane h = (devDept.Geometry.Plane)devDept.Geometry.Plane.XY.Clone(); h.Origin.Z = d;
                    // The plane is a clone of Plane.XY, so setting its origin Z does not change
                    // the shared XY plane.
                    List<ICurve> polys = BevAPI.RegionToPlane(final, h);

                    foreach (var p in polys)
                        if (p is CompositeCurve)
                        {
                            // Any other curve type returned by RegionToPlane is left out.
                            EntityContour c = new EntityContour(p as CompositeCurve);
                            cnts.Add(c);
                        }
                }
          
            }
            

            return cnts;
        }

        /// <summary>
        /// For each group from NormalizeSplit, adds the inner polys (index 1 onwards) in the order
        /// the PointSortSide sorter gives their points, and then adds pr[0] last. ContourMode can
        /// drop either the inner polys or pr[0].
        /// </summary>
        private static Region2d SortLevel(Region2d r)
        {
            Region2d final = new Region2d();

            
            
            foreach (var pr in r.NormalizeSplit())
            {
                PointSortSide sorter = new PointSortSide(true, 1);

                Dictionary<DALVEREX.Genamo.Point2d, int> dict = new Dictionary<Point2d, int>();

                List<Point2d> collectMidLeft = new List<Point2d>();
                
                
                // The loop starts at 1 because pr[0] is handled separately below.
                for (int i = 1; i < pr.Count; i++)
                {
                    Poly2d n = pr[i];
                    Extents2d e = n.Extents;
                    // Each inner poly is represented by its point closest to the middle of its
                    // extents' left edge, and dict maps that point back to the poly's index.
                    Point2d c = n.ClosestPoint(e.MidLeft);
                    collectMidLeft.Add(c);

                    dict[c] = i;                    
                }
                
                // The inner polys are skipped only when ContourMode is External.
                if (ContourMode != ((int)AutoForm.Wanted.External))
                    foreach (var val in sorter.Sort(collectMidLeft, Point2d.Origo, Point2d.Origo))
                           final.Add(pr[dict[val]]);
                

                // pr[0] is skipped only when ContourMode is Internal, and it is added after the
                // inner polys.
                if (ContourMode != ((int)AutoForm.Wanted.Internal))
                    final.Add(pr[0]);
                
            }



            return final;
        }




        /// <summary>
        /// Converts each flat curve into a 2D Poly2d and stores it in dict under its height. Curves
        /// whose Z range is 0.01 or more, pieces shorter than 0.001 in total, and pieces that are
        /// neither lines nor arcs are left out. Every curve must also be an Entity, because it is
        /// cast to one.
        /// </summary>
        public static void ExtractPolys(List<ICurve> curves, Dictionary<double, List<Poly2d>> dict)
        {


            // Group flat curves by height


            foreach (var e in curves)
            {
                // The bounding box is needed for the flatness test, so a curve without one is
                // regenerated first.
                if ((e as Entity).BoxMin == null)
                    (e as Entity).Regen(BevAPI.Viewport.GetVisualRefinementDeviation());

                Point3D min = (e as Entity).BoxMin, max = (e as Entity).BoxMax;
                if (Math.Abs(min.Z - max.Z) < .01)
                {
                    // The start point's Z is used as the level; flat curves differ from it by less
                    // than 0.01.
                    double z = e.StartPoint.Z;

                    EntityContour c;
                    if (e is CompositeCurve) // Checking for type is fine here since user don't have direct control over the type of curve inputted, all was created from defaults
                        c = new EntityContour((CompositeCurve)((ICloneable)e).Clone());
                    else
                        c = new EntityContour(new CompositeCurve(e));

                    if (c.Length() < .001)
                        continue;
                   

                    // If it's a single curve we can skip arc-fitting, or if it's a single line+arc we can also skip it
                    if (c.CurveList.Count != 1 || (!(c.CurveList[0] is Line) && !(c.CurveList[0] is Arc)))
                        c = c.ArcFit(0.0001);


                    Poly2d poly = new Poly2d();

                    foreach (var e2 in c.GetIndividualCurves())
                    {
                        // The arc's midpoint fixes which way it bends when it is rebuilt from
                        // three points in 2D.
                        Point3D se = e2.StartPoint, mid = e2.PointAt(e2.Domain.Mid), en = e2.EndPoint; // min and max may be inaccurate if brep-bounding boxes are requested
                                                                                                       // since breps has deviation tolerance
                        if (e2 is Line)
                            poly.Add(new Line2d(se.X, se.Y, en.X, en.Y));
                        else if (e2 is Arc)
                            poly.Add(Arc2d.Create3p(new Point2d(se.X, se.Y), new Point2d(mid.X, mid.Y), new Point2d(en.X, en.Y)));
                    }

                    // A height within 0.001 of an existing key reuses that key, so 10.0004 is
                    // stored under an existing 10.0.
                    foreach (var p in dict.Keys)
                        if (Math.Abs(p - z) < .001)
                        {
                            z = p; break;
                        }

                    if (!dict.ContainsKey(z))
                        dict[z] = new List<Poly2d>();

                    dict[z].Add(poly);


                }
            }
        }

        /// <summary>
        /// The toolpath dialog's cuts take their leads and kerf, and find their lower contour, the
        /// same way as the automatic ones.
        /// </summary>
        internal static void LeadsAndKerf(EntityContour sub, ToolPathSettings s, GeometryGrid3d<Triangle3d> grid)
        {
            AutoLeadsAndKerf(sub, s, grid);
        }

        /// <summary>
        /// This gives code outside the class the same lower-contour search that CutContours uses.
        /// </summary>
        internal static EntityContour ConnectedContour(EntityContour top, List<Segment3D> cons, List<EntityContour> cntrs)
        {
            return FindConnectedContour(top, cons, cntrs);
        }
    }
}
