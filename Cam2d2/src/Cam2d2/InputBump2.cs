/*
 * Runs an interactive placement command in which a group of parts follows the cursor over sheets
 * and already placed parts, then is stamped as new entities on each valid click. The constructor
 * turns the moving parts and every obstacle into offset, flattened, unioned regions, and cuts
 * those regions into rigid bodies held in a spatial grid. On each cursor move the paint handler
 * does one of two things. It either jumps the group to the cursor and tests it for overlap, or,
 * once the group is free, slides it from its last position toward the cursor, sliding along
 * contacts and optionally pivoting about the nearest one. Every move, turn and mirror is applied
 * together to the moving region, its bodies, the base point and an accumulated matrix, and that
 * matrix later maps the part copies onto their placed pose. Each click records entities, obstacle
 * polygons, bodies and base point so that undo can remove them in reverse order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System.Drawing.Drawing2D;
using DALVEREX.DORROTRA.CAD;
using Cam2d2;
using System.Collections.Immutable;
using MPR;
using Ionic.Zip;
using DALVEREXReader;
using Turtle;

namespace Cam2d2
{
    /// <summary>
    /// The field overlapmode picks between the two move strategies chosen in OnPaintTempGraphics.
    /// The fields rm, mov, cg and matrix must always receive the same transforms, or drawing,
    /// collision and placement will disagree.
    /// </summary>
    public class InputBump2 : InputPoint
    {
        /// <summary>
        /// Spatial index over every obstacle body, including bodies added by later placements, so
        /// overlap tests only visit nearby obstacles.
        /// </summary>
        ExtentsGrid2d<RigidBody> grid;
        /// <summary>
        /// Region of the moving group in its current pose, transformed in place on every move, turn
        /// and mirror.
        /// </summary>
        Region2d rm = new Region2d();
        /// <summary>
        /// Rigid bodies of the moving group; they get the same transforms as rm so that
        /// CheckOverlap tests the pose that is drawn.
        /// </summary>
        List<RigidBody> mov = new List<RigidBody>();
        /// <summary>
        /// Obstacle bodies built by the constructor; bodies from later placements go only into
        /// grid.
        /// </summary>
        List<RigidBody> stat = new List<RigidBody>();
        /// <summary>
        /// Obstacle region used by the sliding search; each placement appends its polygons at the
        /// end, and undo trims them by count.
        /// </summary>
        Region2d rs = new Region2d();
        /// <summary>
        /// Reference point of the moving group, starting at its centroid; CheckOverlap,
        /// ResolveMovement and RotateBody mutate it in place, so the field itself moves with the
        /// group.
        /// </summary>
        Point2d cg;
        bool overlapmode = false;
        bool rotate = false;
        /// <summary>
        /// Clearance added around obstacles, including each newly placed group.
        /// </summary>
        double partdist;
        Drawing drw;
        /// <summary>
        /// First the extents of everything involved, used to size the grid, then replaced by the
        /// obstacle extents that CheckOverlap intersects with.
        /// </summary>
        Extents2d bbs;
        /// <summary>
        /// Half a degree in radians, the step of the fine rotation options.
        /// </summary>
        double smallrot = Math.PI * 0.5 / 180.0;
        /// <summary>
        /// True only while the Fit option searches angles; it suppresses the red overlap fill
        /// during the search.
        /// </summary>
        bool fitmode = false;
        /// <summary>
        /// Copies of the moving EntityPart objects, used as templates that are mapped through
        /// matrix on each placement.
        /// </summary>
        List<EntityPart> parts = new List<EntityPart>();
        /// <summary>
        /// Set when any moving part has more than one tool; it hides the rotation, fit and mirror
        /// options.
        /// </summary>
        bool hasmultitools = false;
        /// <summary>
        /// Product of every translation, rotation and mirror applied to the group since the start;
        /// placement maps parts through it, and the cached path is drawn through it.
        /// </summary>
        Matrix2d matrix = new Matrix2d();
        /// <summary>
        /// Number of placements made in this command, shown in the info text.
        /// </summary>
        int placed;
        /// <summary>
        /// Outline of rm, built once at the first paint and then drawn through matrix.
        /// </summary>
        GFXPath path;

        //undo
        List<List<LinkListNode<Entity>>> undo = new List<List<LinkListNode<Entity>>>();
        /// <summary>
        /// Bodies added to grid by each placement, removed again on undo.
        /// </summary>
        List<List<RigidBody>> undobody = new List<List<RigidBody>>();
        /// <summary>
        /// Number of polygons each placement appended to rs.
        /// </summary>
        List<int> undors = new List<int>();
        /// <summary>
        /// Base points, starting with the initial one, so this list holds one more entry than undo
        /// and undo can always restore the previous base point.
        /// </summary>
        List<Point2d> undocg = new List<Point2d>();

        /// <summary>
        /// The nodes passed in as moving parts; only their count is used after construction.
        /// </summary>
        List<LinkListNode<Entity>> mparts;
        /// <summary>
        /// Every entity placed so far, mparts.Count per placement and in order, so undo removes
        /// that many from the end.
        /// </summary>
        public List<LinkListNode<Entity>> Nested = new List<LinkListNode<Entity>>();

        /// <summary>
        /// Smallest remaining quantity over the moving parts, or -1 when no non-void part was
        /// counted.
        /// </summary>
        int copies = -1;

        /// <summary>
        /// Moving regions are built with a clearance of 0, while static parts and sheets get
        /// partdist, so the gap between the group and its neighbours is applied once rather than
        /// twice. Every node in mparts and sparts must hold an EntityPart, because its Tools and
        /// geometry are read after an as cast.
        /// </summary>
        public InputBump2(List<LinkListNode<Entity>> mparts, List<LinkListNode<Entity>> sparts, List<EntitySheet> sheets,double partdist)
            : base(null, GetPointFlags.None, null)
        {
            this.mparts = mparts;
            bbs = new Extents2d();
            foreach (LinkListNode<Entity> e in mparts)
            {
                bbs.Append(e.Data.Extents);

            }
            foreach (LinkListNode<Entity> e in sparts)
                bbs.Append(e.Data.Extents);
            foreach (EntitySheet e in sheets)
                bbs.Append(e.Extents);

            copies = CalcCopies(mparts);
            this.partdist = partdist;
            drw = CoreAPI.CurrentDrawing;
            foreach (LinkListNode<Entity> n in mparts)
            {
                EntityPart e = n.Data as EntityPart;
                // A part with several tools gets ghost copies in CalcPart; rotating such a group
                // is not offered.
                if (e.Tools.Count > 1)
                    hasmultitools = true;
                // Stored as a copy, so transforming it at placement leaves the source part in the
                // drawing untouched.
                parts.Add(new EntityPart(e));
                Region2d r = CalcPart(n, 0);
                mov.AddRange(CreateBody(r));
                rm.Add(r);
            }
            // The smallest CCW polygon among the moving parts. Static polygons that are not CCW
            // are kept only when their area exceeds this, so openings too small to take the moving
            // parts never become bodies.
            double minarea = double.MaxValue;
            foreach (Poly2d p in rm)
            {
                if (p.Direction == Direction.CCW)
                {
                    double a = p.Area;
                    if (a < minarea)
                        minarea = a;
                }
            }
            int count = 0;
            foreach (LinkListNode<Entity> n in sparts)
            {
                // The fraction is taken before each part is processed, so it runs from 0 toward 1;
                // it is reset to 0 afterwards.
                CoreAPI.SetProgress((double)count / (double)sparts.Count);
                count++;
                Region2d r = CalcPart(n, partdist);
                Region2d rtmp = new Region2d();
                foreach (Poly2d p in r)
                {
                    if (p.Direction == Direction.CCW || p.Area > minarea)
                        rtmp.Add(p);
                }
                stat.AddRange(CreateBody(rtmp));
                rs.Add(rtmp);
            }
            CoreAPI.SetProgress(0);
            foreach (EntitySheet s in sheets)
            {
                Region2d r = CalcSheet(s, partdist);
                stat.AddRange(CreateBody(r));
                rs.Add(r);

                // Clamp zones become obstacles as they are, without the partdist clearance.
                Region2d c = s.GetTrimmedClampZones();
                if (c.Count > 0)
                {
                    stat.AddRange(CreateBody(c));
                    rs.Add(c);
                }

            }

            // Cell size is the larger side of the overall extents divided by the number of parts
            // and sheets; for example, extents of 3000 by 1500 with 30 items give cells of 100.
            grid = new ExtentsGrid2d<RigidBody>(Math.Max(bbs.Width, bbs.Height) / (sparts.Count + mparts.Count + sheets.Count));
            // From here on, bbs holds only the obstacle extents, which is what CheckOverlap clips
            // against.
            bbs = rs.Extents;
            foreach (RigidBody rb in stat)
                grid.Add(rb);
            cg = rm.Centroid;
            // Starting in overlap mode makes the first paint jump the group to the cursor and test
            // it there, instead of sliding from the centroid.
            overlapmode = true;
            rotate = true;
            ShowCopies();
            undocg.Add(new Point2d(cg));
            BasePoint = new Point2d(cg);
            CoreAPI.CurrentDrawing.Variables.LastPoint = new Point2d(cg);
        }

        /// <summary>
        /// For each non-void part, subtracts the count already on sheets from the quantity, clamps
        /// the result at 0, and keeps the minimum over all parts. For example, quantities 10 and 4
        /// with 3 and 1 placed give 7 and 3, so 3 is returned.
        /// </summary>
        int CalcCopies(List<LinkListNode<Entity>> ents)
        {
            Dictionary<Guid,int> placed = CamAPI.CountPartsOnSheets();
            int copies = -1;
            foreach (var le in ents)
            {
                if (le.Data is EntityPart)
                {
                    PartDef pd = ((EntityPart)le.Data).Part.Part;
                    if (!pd.VoidPart)
                    {
                        int n = 0;
                        if(placed.ContainsKey(pd.guid))
                            n = pd.Quantity - placed[pd.guid];
                        if (n < 0)
                            n = 0;
                        // The first counted part sets the value; each later part can only lower
                        // it.
                        if (copies < 0 || n < copies) copies = n;
                    }
                }
            }
            return copies;
        }

        /// <summary>
        /// Shows the clearance, the placements made in this command and, when copies is known, the
        /// remaining count computed at the start.
        /// </summary>
        void ShowCopies()
        {
            string dstr = Format.DistToString(drw, partdist, false, true);
            if (copies < 0)
                CoreAPI.TemporaryInfoText = LTF.Quick + Loc.offset + dstr + Loc.s_Bump_CutOut_Internal + placed.ToString();
            else
                CoreAPI.TemporaryInfoText = LTF.Quick + Loc.offset + dstr + Loc.s_Bump_CutOut_Internal + placed.ToString() + Loc.s_Bump_CutOut_Internal_Left + copies.ToString();
        }

        public override void OnActivate(bool active)
        {
            base.OnActivate(active);
        }

        /// <summary>
        /// Rotation, fit and mirror are offered only when no moving part has several tools; undo is
        /// always offered.
        /// </summary>
        public override void GetCmdOptions(List<CmdOption> res)
        {
            if (!hasmultitools)
            {
                res.Add(new CmdOption(Loc.s_Bump_CmdOption_Rotated, Loc.s_Bump_CmdOption_Rotated_Description, null, CommandOptionFlag.RightMenu, new ShortCutEx(Keys.R)));
                res.Add(new CmdOption(Loc.s_Bump_CmdOption_Rotate_180, LTF.Rotate + Loc.space + Format.AngleToString(drw, Math.PI, false, true), null, CommandOptionFlag.RightMenu, new ShortCutEx(Keys.D6)));
                res.Add(new CmdOption(Loc.s_Bump_CmdOption_Rotate_45, LTF.Rotate + Loc.space + Format.AngleToString(drw, Math.PI / 4, false, true), null, CommandOptionFlag.RightMenu, new ShortCutEx(Keys.D7)));
                res.Add(new CmdOption(Loc.s_Bump_CmdOption_inc_45, LTF.Rotate + Loc.s_Bump_CmdOption_inc_45_Description, null, CommandOptionFlag.RightMenu, new ShortCutEx(Keys.D8)));
                res.Add(new CmdOption(Loc.s_Bump_CmdOption_Rotate_1, LTF.RotateSmooth + Loc.s_Bump_CmdOption_Rotate_1_Description, null, CommandOptionFlag.RightMenu, new ShortCutEx(Keys.D3)));
                res.Add(new CmdOption(Loc.s_Bump_CmdOption_dec_1, LTF.RotateSmooth + Loc.s_Bump_CmdOption_dec_1_Description, null, CommandOptionFlag.RightMenu, new ShortCutEx(Keys.D0)));
                res.Add(new CmdOption(Loc.s_Bump_CmdOption_Fit, Loc.s_Bump_CmdOption_Fit_Description, null, CommandOptionFlag.RightMenu, new ShortCutEx(Keys.D4)));
                res.Add(new CmdOption(Loc.s_Bump_CmdOption_Mirror, LTF.Mirror, null, CommandOptionFlag.RightMenu, new ShortCutEx(Keys.D5)));

            }
            res.Add(new CmdOption(Loc.s_Bump_CmdOption_Undo, LTF.Undo, Glyphs.Undo, CommandOptionFlag.RightMenu, new ShortCutEx(Keys.Z | Keys.Control)));
        }

        /// <summary>
        /// Each transform option builds one matrix about cg and applies it to rm, the accumulated
        /// matrix and every body. It then sets overlapmode, so the next paint retests the group at
        /// the cursor instead of sliding it from its old spot.
        /// </summary>
        public override void OnCmdOption(CmdOption opt)
        {
            if (opt.ID == Loc.s_Bump_CmdOption_Rotated && !hasmultitools)
            {
                // Toggles only whether the group pivots about a contact while sliding.
                rotate = !rotate;
            }
            else if (opt.ID == Loc.s_Bump_CmdOption_Rotate_180)
            {
                // Half turn about the group's base point.
                rm.Rotate(Math.PI, cg);
                Matrix2d m = Matrix2d.CreateRotation(Math.PI, cg);
                matrix *= m;
                foreach (RigidBody b in mov)
                    b.Transform(m);
                overlapmode = true;
            }
            else if (opt.ID == Loc.s_Bump_CmdOption_Rotate_45)
            {
                // Counterclockwise quarter of a half turn (positive angle); inc_45 below turns the
                // other way.
                rm.Rotate(Math.PI / 4, cg);
                Matrix2d m = Matrix2d.CreateRotation(Math.PI / 4, cg);
                matrix *= m;
                foreach (RigidBody b in mov)
                    b.Transform(m);
                overlapmode = true;
            }
            else if (opt.ID == Loc.s_Bump_CmdOption_inc_45)
            {
                rm.Rotate(-Math.PI / 4, cg);
                Matrix2d m = Matrix2d.CreateRotation(-Math.PI / 4, cg);
                matrix *= m;
                foreach (RigidBody b in mov)
                    b.Transform(m);
                overlapmode = true;
            }
            else if (opt.ID == Loc.s_Bump_CmdOption_Rotate_1)
            {
                // Half-degree steps, positive here and negative in the next branch.
                rm.Rotate(smallrot, cg);
                Matrix2d m = Matrix2d.CreateRotation(smallrot, cg);
                matrix *= m;
                foreach (RigidBody b in mov)
                    b.Transform(m);
                overlapmode = true;
            }
            else if (opt.ID == Loc.s_Bump_CmdOption_dec_1)
            {
                rm.Rotate(-smallrot, cg);
                Matrix2d m = Matrix2d.CreateRotation(-smallrot, cg);
                matrix *= m;
                foreach (RigidBody b in mov)
                    b.Transform(m);
                overlapmode = true;
            }
            else if (opt.ID == Loc.s_Bump_CmdOption_Fit)
            {
                // Searches for an angle at which the group at the cursor no longer overlaps
                // anything.
                fitmode = true;
                if (overlapmode)
                {
                    // Coarse pass: up to 18 steps of 20 degrees, a full turn. After each step the
                    // overlay is redrawn, and the loop stops once overlapmode has been cleared,
                    // which in this class happens only in OnPaintTempGraphics.
                    for (int i = 0; i < 18; i++)
                    {
                        double a = Math.PI / 9.0;
                        rm.Rotate(a, cg);
                        Matrix2d m = Matrix2d.CreateRotation(a, cg);
                        matrix *= m;
                        foreach (RigidBody b in mov)
                            b.Transform(m);

                        CoreAPI.UpdateGFX(UpdateGFXMode.Overlay);

                        if (!overlapmode)
                            break;
                    }
                }
                // Fine pass: up to 72 steps of 5 degrees, also a full turn, so when no angle
                // clears the group ends at the angle it had before this pass.
                if (overlapmode)
                    for (int i = 0; i < 72; i++)
                    {
                        double a = Math.PI / 36.0;
                        rm.Rotate(a, cg);
                        Matrix2d m = Matrix2d.CreateRotation(a, cg);
                        matrix *= m;
                        foreach (RigidBody b in mov)
                            b.Transform(m);

                        CoreAPI.UpdateGFX(UpdateGFXMode.Overlay);
                        if (!overlapmode)
                            break;
                    }
                fitmode = false;
            }
            else if (opt.ID == Loc.s_Bump_CmdOption_Mirror)
            {
                // Mirror line runs horizontally through cg.
                Matrix2d m = Matrix2d.CreateMirroring(cg, new Point2d(cg.x + 1, cg.y));

                matrix *= m;
                rm.Transform(m);
                // Mirroring flips the winding, so the polygons and body point lists are reversed
                // to restore it; GBump and ShootArc pick edges and convex corners by winding.
                rm.ReversePolys();
                foreach (RigidBody b in mov)
                {
                    b.Transform(m);
                    b.pl.Reverse();
                    
                }
                overlapmode = true; 
            }
            else if (opt.ID == Loc.s_Bump_CmdOption_Undo)
            {
                // Reverses the latest placement: its entities, its grid bodies, the trailing
                // polygons it added to rs, its Nested entries, the count and its base point. The
                // moving group stays where it is.
                if (undo.Count > 0)
                {
                    List<LinkListNode<Entity>> e = undo[undo.Count - 1];
                    undo.RemoveAt(undo.Count - 1);
                    CoreAPI.CurrentDrawing.EraseEntities(e);
                    CoreAPI.Redraw();
                    List<RigidBody> b = undobody[undobody.Count - 1];
                    undobody.RemoveAt(undobody.Count - 1);
                    foreach (RigidBody rb in b)
                        grid.Remove(rb);
                    int n = undors[undors.Count - 1];
                    // Removes exactly as many trailing polygons as that placement appended.
                    rs.Polys.RemoveRange(rs.Polys.Count - n, n);
                    undors.RemoveAt(undors.Count - 1);
                    bbs = rs.Extents;
                    Nested.RemoveRange(Nested.Count - mparts.Count, mparts.Count);
                    placed--;
                    undocg.RemoveAt(undocg.Count - 1);
                    // After popping, the last entry is the base point from before the undone
                    // placement; the initial entry is never popped because undo runs out first.
                    BasePoint = new Point2d(undocg[undocg.Count - 1]);
                    CoreAPI.CurrentDrawing.Variables.LastPoint = new Point2d(undocg[undocg.Count - 1]);
                    ShowCopies();
                }
                // Set even when there was nothing to undo, so the next paint retests the group at
                // the cursor.
                overlapmode = true;
            }
            CoreAPI.UpdateGFX(UpdateGFXMode.Overlay);
        }

        /// <summary>
        /// Places the group only when the last paint left it free of overlap; otherwise the click
        /// only reaches the base class.
        /// </summary>
        protected override void OnMouseDown(Point2d pos)
        {
            if (!overlapmode)
            {
                //add entity
                List<LinkListNode<Entity>> en = new List<LinkListNode<Entity>>();
                foreach (EntityPart ep in parts)
                {
                    List<Entity> lst = new List<Entity>();
                    // Maps the template through the accumulated matrix; only the first converted
                    // entity of each part is added to the drawing.
                    ep.TransformConvert(matrix, lst);
                    LinkListNode<Entity> e = CoreAPI.AddEntity(drw, lst[0]);
                    en.Add(e);
                    Nested.Add(e);
                }
                undo.Add(en);

                // The new obstacle now covers the group's current spot, so the next paint tests
                // again and the group must move before another placement.
                overlapmode = true;
                // add region to grid and undo, update bb
                Region2d r = CalcPart(rm, partdist);
                undors.Add(r.Polys.Count);
                rs.Add(r);
                bbs.Append(r.Extents);
                List<RigidBody> body = new List<RigidBody>();
                foreach (RigidBody b in CreateBody(r))
                {
                    body.Add(b);
                    grid.Add(b);
                }
                undobody.Add(body);
                placed++;
                ShowCopies();


                // The next placement and undo both measure from this base point.
                undocg.Add(new Point2d(cg));
                BasePoint = new Point2d(cg);
                CoreAPI.CurrentDrawing.Variables.LastPoint = new Point2d(cg);
            }
            base.OnMouseDown(pos);
        }

        /// <summary>
        /// Runs on every cursor move and is where the group's position is actually decided; the Fit
        /// option relies on it to clear overlapmode.
        /// </summary>
        protected override void OnPaintTempGraphics(XORDrawer s)
        {
            if (path == null)
            {
                // Built once from rm; later frames draw it through matrix, which holds every
                // transform since the start.
                path = DirectDrawUtil.ToPath(rm);

            }

            Painter p = s.GetPainter();
            // With Shift held, the parts stay where they are, drawn pink, and only the base point
            // cg follows the cursor, with no collision handling: the parts then keep that offset
            // from the cursor and turn about the new cg.
            if (CoreAPI.IsShiftDown())
            {
                p.Color = 0xFFC0CB;
                p.Opacity = 0.5;
                using (DirectSketch ds = new DirectSketch(p, matrix))
                {
                    p.FillPathT(path);
                }
                p.Opacity = 1;
                cg = s.TrackingPoint;
                BasePoint = new Point2d(cg);
                CoreAPI.CurrentDrawing.Variables.LastPoint = new Point2d(cg);
            }
            else
            {
                // Holding Control forces overlap mode, so the group jumps straight to the cursor
                // each frame and does not slide.
                if (CoreAPI.IsControlDown())
                    overlapmode = true;
                if (overlapmode)
                {
                    // CheckOverlap moves the group onto the cursor before testing, so the red fill
                    // is drawn at the cursor.
                    if (CheckOverlap(rm, grid, mov, cg, s.TrackingPoint, bbs))
                    {
                        if (!fitmode)
                            using (DirectSketch ds = new DirectSketch(p, matrix))
                            {
                                p.Color = 0xFF0000;
                                p.Opacity = 0.5;
                                p.FillPathT(path);
                                p.Opacity = 1;
                                p.Color = 0xFF8C00;
                                p.DrawPathT(path);

                            }
                    }
                    else
                        overlapmode = false;
                }

                if (!overlapmode)
                {

                    // Copy taken because ResolveMovement moves cg in place; the difference is what
                    // the bodies must be shifted by.
                    Point2d cgp = new Point2d(cg);
                    // Slides rm, cg and matrix toward the cursor but leaves the bodies alone; they
                    // are translated just below by the same displacement.
                    List<GManifold> gm = ResolveMovement(rs, rm, cg, s.TrackingPoint, null);
                    foreach (RigidBody b in mov)
                    {
                        b.Translate(new Vector2d(cg.x - cgp.x, cg.y - cgp.y));
                    }
                    if (rotate)
                    {
                        if (gm != null && gm.Count > 0)
                        {
                            // Pivots about the contact whose p1, the point on the moving side, is
                            // nearest the cursor.
                            GManifold min = gm[0];
                            Line2d lr = new Line2d(cg, s.TrackingPoint);
                            foreach (GManifold m in gm)
                            {
                                if (s.TrackingPoint.Distance(m.p1) < s.TrackingPoint.Distance(min.p1))
                                    min = m;
                            }
                            RotateBody(rs, rm, cg, s.TrackingPoint, mov, min.p1, min.n, null);
                        }
                    }
                    using (DirectSketch ds = new DirectSketch(p, matrix))
                    {
                        // Blue when pivoting is on, purple when the group only slides.
                        p.Color = rotate ? 0x0000FF : 0x800080;
                        p.Opacity = 0.5;
                        p.FillPathT(path);
                        p.Opacity = 1;
                        p.Color = 0xFF8C00;
                        p.DrawPathT(path);
                    }
                }
                p.Color = 0xFFFFFF;
                // Line from the base point to the cursor.
                p.DrawLineT(cg.x, cg.y, s.TrackingPoint.x, s.TrackingPoint.y);
            }
            base.OnPaintTempGraphics(s);


        }

        /// <summary>
        /// Takes the part's collision geometry and copies it once per ghost transform of its tools,
        /// so a multi-tool part collides as all its copies. The region overload then offsets and
        /// cleans the result.
        /// </summary>
        Region2d CalcPart(LinkListNode<Entity> n, double partdist)
        {
            EntityPart ep = n.Data as EntityPart;
            Region2d r = new Region2d(ep.CollisionGeometry(false, true, true, false));
            Region2d res = new Region2d();
            foreach (Matrix2d m in ep.Tools.ComputeGhostTransforms())
            {
                Region2d rt = new Region2d(r);
                rt.Transform(m);
                res.Add(rt);
            }
            return CalcPart(res, partdist);
        }

        /// <summary>
        /// Turns raw outlines into closed, flattened, unioned polygons grown by partdist. Closed
        /// outlines get a round offset. Open ones are swelled into a band, with width 0.001 when
        /// partdist is 0 or less so they still enclose area. Results of length 0.001 or less are
        /// dropped.
        /// </summary>
        Region2d CalcPart(Region2d r, double partdist)
        {
            Extents2d bb = r.Extents;
            double tolerance = (bb.Height + bb.Width) * 0.5 / 200.0; // 0.5% of average width and height
            Region2d reg = new Region2d();
            foreach (Poly2d mp in r)
            {
                if (mp.NodeCount >= 2)
                {
                    Poly2d mpc = new Poly2d(mp);
                    if (mp.Closed)
                    {
                        mpc = mpc.OffsetRound(partdist);
                        if (mpc.Length > 0.001)

                            reg.Add(mpc);
                    }
                    else if (!mp.Closed)
                    {
                        if (partdist <= 0)
                            mpc = mpc.Swell(0.001);
                        else
                            mpc = mpc.Swell(partdist);
                        if (mpc.Length > 0.001)
                            reg.Add(mpc);
                    }
                }
            }
            Region2d r2 = new Region2d();
            foreach (Poly2d p in reg)
            {
                // For extents of 100 by 60 the tolerance is 0.4, so curves are flattened to within
                // 0.08.
                Poly2d pc = p.Flatten(tolerance * 0.2, FlattenMode.Round);

                pc.Clean(0.0001);
                // Cleaning can leave degenerate polygons; only closed ones with at least three
                // edges are kept.
                if (pc.EdgeCount >= 3 && pc.Closed)
                    r2.Add(pc);
            }
            // Union merges the offsets of neighbouring outlines and of ghost copies into one set
            // of polygons.
            r2 = ClipperBoolean.Union(r2);
            return r2;
        }

        /// <summary>
        /// Moves regm from cg toward pt as far as possible. When blocked, it slides along each
        /// contact by projecting pt onto the contact's tangent, and retries until no direction
        /// gains more than 1e-6. Translates regm, matrix and the cg object in place, and returns
        /// the contacts of the last GBump call.
        /// </summary>
        List<GManifold> ResolveMovement(Region2d regs, Region2d regm, Point2d cg, Point2d pt, Painter p)
        {
            {

                List<GManifold> gm = null;
                List<Vector2d> dirs = new List<Vector2d>();
                dirs.Add(pt - cg);

                bool initial = true;
                bool done;
                do
                {
                    done = true;
                    foreach (Vector2d dir in dirs)
                    {
                        List<GManifold> gml = new List<GManifold>();

                        // GBump returns how far regm can travel along dir, capped at dir's length,
                        // and fills gml with the contacts at that distance.
                        double l = GBump(regm.Polys, regs.Polys, dir, gml, p);
                        gm = gml;
                        // The first attempt always moves, even by zero, so that contacts at the
                        // start point still produce slide directions.
                        if (l > 1e-6 || initial)
                        {
                            initial = false;
                            // The direction is shortened to the free distance before it is
                            // applied.
                            dir.Length = l;
                            regm.Translate(dir);
                            matrix *= Matrix2d.CreateTranslation(dir.x, dir.y); ;
                            cg.Translate(dir);
                            // New directions replace the list and the scan restarts from its first
                            // entry.
                            dirs = CalcNewDirs(pt, cg, gml);
                            done = false;
                            break;
                        }
                    }
                } while (!done);
                return gm;
            }
        }


        /// <summary>
        /// For each contact, projects pt onto the line through cg perpendicular to the contact
        /// normal. For example, cg (0,0), pt (10,5) and normal (-1,0) give the line x = 0 and the
        /// direction (0,5), a slide along the wall. With no contacts, the direction points straight
        /// to pt. Directions shorter than 1e-6 are dropped, and an empty list ends the slide.
        /// </summary>
        List<Vector2d> CalcNewDirs(Point2d pt, Point2d cg, List<GManifold> manifold)
        {
            List<Vector2d> dirs = new List<Vector2d>();

            if (manifold.Count > 0)
            {
                foreach (GManifold m in manifold)
                {
                    {
                        Line2d l = new Line2d(cg, cg.Polar(m.n.Angle + Math.PI * 0.5, 1));
                        Point2d p = l.ClosestPointInfinite(pt);
                        if ((p - cg).Length > 1e-6)
                        {
                            Vector2d vd = p - cg;

                            dirs.Add(vd);
                        }
                    }
                }
                // The shortest slide is tried first.
                dirs.Sort((a, b) => { return a.Length.CompareTo(b.Length); });
            }
            else
            {
                if ((pt - cg).Length > 1e-6)
                    dirs.Add(pt - cg);
            }
            return dirs;

        }



        /// <summary>
        /// Rotates each point about the origin by the angle whose cosine and sine are given, widens
        /// bb with it, and returns a closed copy.
        /// </summary>
        Poly2d GRotate(Poly2d pl, double cosa, double sina, ref Extents2d bb)
        {
            Poly2d res = new Poly2d();
            for (int i = 0; i < pl.NodeCount; i++)
            {
                Point2d pt = new Point2d(pl.Points[i].x * cosa - pl.Points[i].y * sina,
                                         pl.Points[i].y * cosa + pl.Points[i].x * sina);
                res.Add(pt);

                bb.Append(pt);
            }
            res.Closed = true;
            return res;
        }
        /// <summary>
        /// Returns how far the moving polygons can travel along dir before touching the stationary
        /// ones, capped at dir's length, and fills manifold with the contacts at that distance.
        /// Both sets are rotated so that dir points along +x, which turns the sweep into horizontal
        /// ray casting. Example: a 2 by 2 square spanning x 0 to 2 moved by (10,0) toward a square
        /// spanning x 5 to 7 over the same y range returns 3.
        /// </summary>
        double GBump(List<Poly2d> moving, List<Poly2d> stationary, Vector2d dir, List<GManifold> manifold, Painter pnt = null)
        {
            double len = dir.Length;
            double cosa = Math.Cos(-dir.Angle);
            double sina = Math.Sin(-dir.Angle);


            List<Poly2d> mov = new List<Poly2d>();
            List<Poly2d> stat = new List<Poly2d>();
            Extents2d bbm = new Extents2d();
            Extents2d bbs = new Extents2d();
            foreach (Poly2d pm in moving)
            {
                mov.Add(GRotate(pm, cosa, sina, ref bbm));
            }
            foreach (Poly2d ps in stationary)
            {
                stat.Add(GRotate(ps, cosa, sina, ref bbs));
            }
            // Nothing is hit when the moved box stays left of the stationary box or already starts
            // right of it.
            if (bbm.Right + len <= bbs.Left || bbm.Left >= bbs.Right)
                return len;

            // Only the y band shared by both boxes, padded by 1e-6, can produce contacts.
            double top = Math.Min(bbm.Top, bbs.Top) + 1e-6;
            double bottom = Math.Max(bbm.Bottom, bbs.Bottom) - 1e-6;
            if (top < bottom)
                return len;

            // Nothing beyond these x limits can be reached within the travel distance.
            double leftb = bbs.Left - len - 1e-6;
            double rightb = bbm.Right + len + 1e-6;

            List<Point2d> pointsLeft = new List<Point2d>();
            List<Point2d> pointsRight = new List<Point2d>();

            List<Line2d> linesLeft = new List<Line2d>();
            List<Line2d> linesRight = new List<Line2d>();

            foreach (Poly2d pm in mov)
            {
                for (int i = 0; i < pm.NodeCount; i++)
                {
                    Point2d cur = pm[i];
                    Point2d prev = pm[i - 1];
                    Point2d next = pm[i + 1];

                    // Moving edges that rise in y; on a counterclockwise polygon these face +x,
                    // the direction of travel.
                    if (Math.Max(cur.X, next.X) > leftb &&
                        Math.Min(cur.X, next.X) < bbs.Right &&
                        next.Y > cur.Y + 1e-6 &&
                        next.Y > bottom &&
                        cur.Y < top)
                    {
                        linesLeft.Add(new Line2d(cur, next));
                    }
                    // Moving corners that can lead the motion, tagged with their local shape for
                    // endpoint handling in GShoot.
                    if (cur.X > leftb &&
                        cur.x < bbs.Right &&
                        cur.Y > bottom &&
                        cur.Y < top &&
                        RightOuter(cur, prev, next))
                    {
                        Point2d pp = new Point2d(cur);
                        pp.Tag = ClassifyPoint(cur, prev, next);
                        pointsLeft.Add(pp);
                    }
                }
            }

            foreach (Poly2d ps in stat)
            {
                for (int i = 0; i < ps.NodeCount; i++)
                {
                    Point2d cur = ps[i];
                    Point2d prev = ps[i - 1];
                    Point2d next = ps[i + 1];

                    // Stationary edges that fall in y; on a counterclockwise polygon these face
                    // -x, toward the oncoming part.
                    if (Math.Min(cur.X, next.X) < rightb &&
                        Math.Max(cur.X, next.X) > bbm.Left &&
                        next.Y < cur.Y - 1e-6 &&
                        next.Y < top &&
                        cur.Y > bottom)
                    {
                        linesRight.Add(new Line2d(cur, next));

                    }
                    if (cur.X < rightb &&
                        cur.X > bbm.Left &&
                        cur.Y > bottom &&
                        cur.Y < top &&
                        LeftOuter(cur, prev, next))
                    {
                        Point2d pp = new Point2d(cur);
                        pp.Tag = ClassifyPoint(cur, prev, next);
                        pointsRight.Add(pp);
                    }
                }
            }
            // Moving corners are shot forward onto stationary edges, then stationary corners
            // backward onto moving edges; both passes shrink len and share manifold.
            GShoot(pointsLeft, linesRight, ref len, true, manifold, pnt, dir.Angle);
            GShoot(pointsRight, linesLeft, ref len, false, manifold, pnt, dir.Angle);

            double ang = dir.Angle;
            // Contacts are turned back from the rotated frame into drawing coordinates.
            foreach (GManifold m in manifold)
            {
                m.p1.Rotate(ang);
                m.p2.Rotate(ang);
                m.n.Rotate(ang);
            }
            return len;
        }

        /// <summary>
        /// Returns 0 when both neighbours are at or below cur (a local top), 1 when both are at or
        /// above it (a local bottom), and 2 otherwise, all within 1e-6.
        /// </summary>
        int ClassifyPoint(Point2d cur, Point2d prev, Point2d next)
        {
            if (Calc.LessEqual(prev.y, cur.y, 1e-6) && Calc.LessEqual(next.y, cur.y, 1e-6))
                return 0;
            else if (Calc.GreaterEqual(prev.y, cur.y, 1e-6) && Calc.GreaterEqual(next.y, cur.y, 1e-6))
                return 1;
            else
                return 2;

        }
        /// <summary>
        /// Casts a horizontal ray from each point, rightward or leftward, onto the lines that span
        /// its y. It lowers t to the nearest hit and keeps in manifold every hit at that distance.
        /// Each contact stores the moving-side point as p1 and the stationary-side point as p2. The
        /// normal is the hit edge turned by a quarter turn; for a vertical edge it points against
        /// the motion in either pass.
        /// </summary>
        void GShoot(List<Point2d> pts, List<Line2d> lines, ref double t, bool toright, List<GManifold> manifold, Painter pnt, double ang)
        {
            IntervalTree<Line2d> tree = new IntervalTree<Line2d>();
            foreach (Line2d l in lines)
                tree.Add(l, Math.Min(l.Y1, l.Y2) - 1e-6, Math.Max(l.Y1, l.Y2) + 1e-6);
            foreach (Point2d p in pts)
            {
                int pc = (int)p.Tag;
                List<Line2d> lst = tree.Find(p.y);
                foreach (Line2d l in lst)
                {
                    Extents2d bb = new Extents2d(l.X1, l.Y1, l.X2, l.Y2);
                    // Skips lines out of reach of the current best distance.
                    if (toright && p.x + t + 1e-6 < bb.Left)
                        continue;
                    if (!toright && p.x - t - 1e-6 > bb.Right)
                        continue;

                    if (p.y > bb.Top + 1e-6)
                        continue;
                    if (p.y < bb.Bottom - 1e-6)
                        continue;
                    // A local bottom level with an edge's top end, or a local top level with its
                    // bottom end, only touches tip to tip with the shapes on opposite sides in y,
                    // so it does not stop the motion.
                    if (Calc.Equals(p.y,bb.Top) && pc == 1)
                        continue;
                    if (Calc.Equals(p.y, bb.Bottom) && pc == 0)
                        continue;

                    // The line's x at the point's height.
                    double yy = Calc.GetX(l.Start, l.End, p.y);

                    // Travel distance to the hit; a hit more than 1e-6 behind the point is
                    // ignored.
                    double s = toright ? yy - p.x : p.x - yy;
                    if (s < -1e-6)
                        continue;

                    Point2d pi = new Point2d(yy,p.y);

                    // A hit equal to the current best adds a contact; a nearer one replaces all
                    // contacts.
                    if (Calc.Equals(s, t, 1e-6))
                    {
                        if (toright)
                            manifold.Add(new GManifold(new Point2d(p), pi, new Vector2d(pi, pi.Polar(l.Angle - Math.PI * 0.5, 1))));
                        else
                            manifold.Add(new GManifold(pi, new Point2d(p), new Vector2d(pi, pi.Polar(l.Angle + Math.PI * 0.5, 1))));
                    }
                    else if (s < t)
                    {
                        t = s;
                        manifold.Clear();
                        if (toright)
                            manifold.Add(new GManifold(new Point2d(p), pi, new Vector2d(pi, pi.Polar(l.Angle - Math.PI * 0.5, 1))));
                        else
                            manifold.Add(new GManifold(pi, new Point2d(p), new Vector2d(pi, pi.Polar(l.Angle + Math.PI * 0.5, 1))));

                    }
                }
            }
        }

        /// <summary>
        /// Keeps corners that lie right of the chord prev to next (convex on a counterclockwise
        /// polygon) with the boundary rising through them. On a square with corners (0,0), (2,0),
        /// (2,2), (0,2) in that order, it keeps (2,0) and (2,2) and drops (0,0) and (0,2).
        /// </summary>
        bool RightOuter(Point2d cur, Point2d prev, Point2d next)
        {
            return cur.Side(prev, next, 1e-6) == Side.Right
                && (prev.y < cur.y || next.y > cur.y);
        }
        /// <summary>
        /// Mirror of RightOuter for stationary corners: on a square with corners (5,0), (7,0),
        /// (7,2), (5,2) in that order, it keeps (5,0) and (5,2), the corners facing -x.
        /// </summary>
        bool LeftOuter(Point2d cur, Point2d prev, Point2d next)
        {
            return cur.Side(prev, next, 1e-6) == Side.Right
                && (prev.y > cur.y || next.y < cur.y);
        }



        /// <summary>
        /// For each clockwise polygon of the sheet at least 0.001 long, adds the result of
        /// OffsetUnion by -w with square gaps; a polygon whose offset throws contributes nothing.
        /// </summary>
        public Region2d ComputeCollarGeometry(EntitySheet s, double w)
        {
            Region2d r = new Region2d();
            foreach (Poly2d p in s.Geometry.Polys)
            {
                if (p.Length < 0.001)
                    continue;
                if (p.Direction == Direction.CW)
                {
                    try
                    {
                        Region2d to = p.OffsetUnion(-w, OffsetGapType.Square, 100);

                        r.Polys.AddRange(to);
                    }
                    catch { }
                }
            }
            return r;
        }
       

        /// <summary>
        /// CW polygons (the sheet's holes) are reversed and offset by dist. For CCW polygons, a 0.01
        /// offset copy is kept, and a reversed copy is widened by the collar width when that is
        /// positive.
        /// </summary>
        Region2d CalcSheet(EntitySheet s, double dist = 0)
        {
            Region2d ret = new Region2d();

            foreach (Poly2d poly in s.Geometry)
            {
                Extents2d bb = poly.Extents;

                // The flatten tolerance is computed per polygon from that polygon's own extents.
                double tol = (bb.Width + bb.Height) * 0.5 / 200.0;


                if (poly.Direction == Direction.CW)
                {
                    Poly2d po = new Poly2d(poly);
                    po.Reverse();
                    po = po.OffsetRound(dist);

                    ret.Add(po.Flatten(tol * 0.2, FlattenMode.Round));
                }
                else
                {

                    Poly2d po = new Poly2d(poly);
                    po = po.OffsetRound(0.01);
                    ret.Add(po.Flatten(tol * 0.2, FlattenMode.Round));
                    po = new Poly2d(poly);
                    po.Reverse();

                    if (s.CollarWidth > 0)
                        po = po.OffsetRound(s.CollarWidth);
                    ret.Add(po.Flatten(tol * 0.2, FlattenMode.Round));
                }
            }
            // Union merges the offsets into one obstacle region before cleaning.
            Region2d rt = ret.Union();
            rt.Clean();
            return rt;
        }

        /// <summary>
        /// Pivots the group about contact cp toward the cursor, then applies the angle to rm,
        /// matrix, the bodies and cg. The angle is the smaller of the two arcs about cp from cg to
        /// the circle point nearest pos, limited by BumpAngle so the turn stops at the first
        /// contact.
        /// </summary>
        void RotateBody(Region2d rs, Region2d rm, Point2d cg, Point2d pos, List<RigidBody> mov, Point2d cp, Vector2d n, Painter pnt = null)
        {
            // Line through the contact along its normal.
            Line2d l = new Line2d(cp, cp + n);
            double radius = cp.Distance(cg);

            double rlen = Math.Min(l.DistanceInfinite(pos), pos.Distance(cg));
            Circle2d c = new Circle2d(cp, radius);
            double sa = rlen / c.Length * 2 * Math.PI;
            if (sa > Math.PI * 0.5)
                sa = Math.PI * 0.5;
            Direction d = l.Side(pos, 0) == Side.Left ? Direction.CCW : Direction.CW;
            
            // trouvage le point le plus proche de pos sur le cercle
			
            Point2d pc = c.ClosestPoint(pos);
            // Arcs about cp from cg to pc, one in each direction. Example: cp (0,0), cg (1,0) and
            // pos (0,5) give pc (0,1), a counterclockwise sweep of a quarter turn against three
            // quarters clockwise, so the group turns counterclockwise.
            Arc2d aa = Arc2d.CreateCSE(cp, cg, pc, Direction.CW);
            Arc2d ba = Arc2d.CreateCSE(cp, cg, pc, Direction.CCW);
            if (aa.SweepAngle < ba.SweepAngle)
            {
                sa = aa.SweepAngle;
                d = Direction.CW;
            }
            else
            {
                sa = ba.SweepAngle;
                d = Direction.CCW;
            }

            // BumpAngle can only lower sa; at 0 the group does not turn.
            BumpAngle(rs.Polys, rm.Polys, cp, d, ref sa, pnt, cg);
            if (sa > 0)
            {
                // A CW rotation is applied with a negative angle here.
                if (d == Direction.CW)
                    sa = -sa;
                rm.Rotate(sa, cp);
                Matrix2d m = Matrix2d.CreateRotation(sa, cp);
                matrix *= m;

                foreach (RigidBody b in mov)
                    b.Transform(m);
                cg.Rotate(sa, cp);
            }
        }

        /// <summary>
        /// Limits ang, a turn about cp in direction dir, to the first contact. It bounds the area
        /// swept by the moving vertices, keeps the stationary polygons whose extents meet that
        /// bound, and casts arcs in both directions.
        /// </summary>
        void BumpAngle(List<Poly2d> stat, List<Poly2d> mov, Point2d cp, Direction dir, ref double ang, Painter pnt, Point2d cg)
        {
            Extents2d bbm = new Extents2d();
            List<Extents2d> tfm = new List<Extents2d>();

            foreach (Poly2d p in mov)
            {
                Extents2d ext = new Extents2d();
                for (int i = 0; i < p.NodeCount; i++)
                {
                    Point2d pp = p[i];
                    bbm.Append(pp);
                    ext.Append(pp);
                    // Each vertex's swept arc is added so the bound covers the whole turn.
                    Arc2d a = Arc2d.CreateCSA(cp, pp, ang, dir);
                    bbm.Append(a.Extents);

                }
                tfm.Add(ext);

            }
            Extents2d bbs = new Extents2d();
            List<Extents2d> tfs = new List<Extents2d>();
            foreach (Poly2d p in stat)
            {
                Extents2d ext = new Extents2d();

                for (int i = 0; i < p.NodeCount; i++)
                {
                    Point2d pp = p[i];
                    bbs.Append(pp);
                    ext.Append(pp);
                    Arc2d a = Arc2d.CreateCSA(cp, pp, ang, dir == Direction.CW ? Direction.CCW : Direction.CW);
                    bbs.Append(a.Extents);
                }
                tfs.Add(ext);
            }

            List<Poly2d> stat2 = new List<Poly2d>();
            for (int i = 0; i < stat.Count; i++)
            {
                if (bbm.Overlaps(tfs[i]))
                    stat2.Add(stat[i]);
            }
            List<Poly2d> mov2 = new List<Poly2d>();
            for (int i = 0; i < mov.Count; i++)
            {
                if (bbm.Overlaps(tfm[i]))
                    mov2.Add(mov[i]);
            }
            // Moving corners turned in dir against stationary edges, then stationary corners
            // turned the opposite way against moving edges; both describe the same relative
            // motion.
            ShootArc(stat2, mov2, cp, dir, ref ang, pnt, bbm);
            ShootArc(mov2, stat2, cp, dir == Direction.CW ? Direction.CCW : Direction.CW, ref ang, pnt, bbm);
            
        }

        /// <summary>
        /// Turns each convex corner of mov about cp in dir and finds the smallest angle at which it
        /// meets an edge of stat, lowering ang to it and returning as soon as ang reaches 0.
        /// </summary>
        void ShootArc(List<Poly2d> stat, List<Poly2d> mov, Point2d cp, Direction dir, ref double ang, Painter pnt, Extents2d bb)
        {
            if (pnt != null)
                pnt.DrawMarkT(cp.x, cp.y, MarkType.Triangle, 3);

            // Replaces the info text that ShowCopies set.
            CoreAPI.TemporaryInfoText = "Shooting ... ";

            foreach (Poly2d pm in mov)
            {
                for (int i = 0; i < pm.NodeCount; i++)
                {
                    Point2d pp = pm[i];
                    if (!bb.Contains(pp))
                        continue;
                    // A vertex at the centre does not move, so it cannot hit anything.
                    if (pp.Distance(cp)<0.0001)
                        continue;
                    Point2d p = pm[i - 1];
                    Point2d n = pm[i + 1];

                    // Only convex corners, to the right of the chord between their neighbours, are
                    // cast.
                    if (pp.Side(p, n, 1e-6) != Side.Right)
                        continue;

                    // Bounding box of this vertex's swept arc, used to skip distant edges.
                    Extents2d eb = Arc2d.CreateCSA(cp, pp, ang, dir).Extents;
                    eb.Offset(1e-6);
                    Circle2d c = new Circle2d(cp, cp.Distance(pp));

                    foreach (Poly2d ps in stat)
                    {
                        foreach (Arc2d a in ps)
                        {
                            if (!eb.Overlaps(a.Extents))
                                continue;


                            // Each segment is intersected as a straight line, so a curved segment
                            // is treated as its chord.
                            List<Point2d> lst = IntersectCircleLine(Line2d.CreateFromArc(a), c);

                            if (lst.Count > 0)
                            {
                                Arc2d aa = Arc2d.CreateCSE(cp, pp, lst[0], dir);
                                // With two crossings, the one reached first in the turn direction
                                // is kept.
                                if (lst.Count > 1)
                                {
                                    Arc2d bb2 = Arc2d.CreateCSE(cp, pp, lst[1], dir);


                                    if (bb2.Length < aa.Length)
                                        aa = bb2;
                                }
                                // The vertex's heading at the hit, a quarter turn from the radius
                                // in the turn direction.
                                double cc = cp.Angle(aa.End);
                                if (dir == Direction.CW)
                                    cc -= Math.PI * 0.5;
                                else
                                    cc += Math.PI * 0.5;

                                // The hit counts only when that heading lies clockwise between the
                                // edge's reverse and forward directions.
                                if (Calc.IsAngleBetween(cc, a.End.Angle(a.Start), a.Start.Angle(a.End), Direction.CW))
                                {
                                    if (aa.SweepAngle < ang)
                                    {
                                        ang = aa.SweepAngle;
                                        if (ang <= 0)
                                        {
                                            if (pnt != null)
                                                pnt.DrawMarkT(aa.End.x, aa.End.y, MarkType.Star6, 2);
                                        }
                                    }
                                }
                            }
                            // Zero means the group cannot turn at all, so the search stops.
                            if (ang <= 0)
                                return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns 0, 1 or 2 crossing points that lie on the segment itself, allowing 1e-6 beyond
        /// either end.
        /// </summary>
        List<Point2d> IntersectCircleLine(Line2d l, Circle2d c)
        {
            double t1, t2;
            List<Point2d> res = new List<Point2d>();
            int hits = Intersect2d.CircleLineParametric(c, l, out t1, out t2);
            if (hits > 0 && t1 > -1e-6 && t1 < 1 + 1e-6)
                res.Add(new Point2d(l.X1 + l.DX * t1, l.Y1 + l.DY * t1));
            if (hits > 1 && t2 > -1e-6 && t2 < 1 + 1e-6)
                res.Add(new Point2d(l.X1 + l.DX * t2, l.Y1 + l.DY * t2));

            return res;
        }

        /// <summary>
        /// Moves the group so that cg lands on the cursor, updating bodies, rm, cg and matrix
        /// whatever the result. It then reports whether any moving body overlaps an obstacle body.
        /// </summary>
        bool CheckOverlap(Region2d rm, ExtentsGrid2d<RigidBody> grid, List<RigidBody> mov, Point2d cg, Point2d cursor, Extents2d bbs)
        {
            double dx = cursor.x - cg.x;
            double dy = cursor.y - cg.y;
            Extents2d bbm = new Extents2d();
            foreach (RigidBody r in mov)
            {
                r.Translate(new Vector2d(dx, dy));
                bbm.Append(r.Extents);
            }
            cg.Translate(dx, dy);
            rm.Translate(dx, dy);
            matrix *= Matrix2d.CreateTranslation(dx, dy); ;



            // Only obstacles inside the overlap of the moving box and the obstacle box are
            // fetched, and only moving bodies touching that overlap are tested.
            Extents2d ov = bbm.GetOverlap(bbs);
            if (ov.Valid)
            {
                Set<RigidBody> ent = grid.FindOverlapping(ov);

                if (ent.Count > 0)
                {
                    foreach (RigidBody prb in mov)
                    {
                        if (prb.Extents.Overlaps(ov))
                        {
                            foreach (RigidBody crb in ent)
                            {
                                if (prb.Extents.Overlaps(crb.Extents))
                                {
                                    // Exact convex overlap test on pairs whose boxes meet; the
                                    // first hit ends the search.
                                    if (Mpr.Overlaps(prb, crb, 0.01, 20))
                                        return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Cuts the region with Decompose2d.Triangulate and makes one rigid body per resulting
        /// polygon. On failure the region is added to the drawing in magenta, and the bodies built
        /// so far, possibly none, are returned.
        /// </summary>
        List<RigidBody> CreateBody(Region2d r)
        {
            List<RigidBody> b = new List<RigidBody>();
            Decompose2d dc = new Decompose2d();
            try
            {
                r = dc.Triangulate(r);
                foreach (Poly2d p in r)
                    b.Add(new RigidBody(p));
            }
            catch (Exception)
            {
                CadAPI.AddRegion(r, CadColor.Magenta);
                return b;
            }
            return b;
        }
    }
}
