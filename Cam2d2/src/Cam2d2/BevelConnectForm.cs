/*
 * Shows a modal 3D editor for the connection lines between a top polyline drawn at height z1 and a
 * bottom polyline at z2, where each connection is a pair of parameters (top, bottom) along the two
 * polylines. The Shown handler draws both sets of edges, a solid built from the top region and one
 * line per incoming pair; only interior pairs get a red midpoint marker and become editable
 * ConEdge records. Each mouse move casts a view ray, snaps it to the hovered edge or marker and
 * highlights that entity in `selected`. A left click on a top or bottom edge starts a connection,
 * and a click on the other level or Return/Space finishes it, while a click on a marker deletes
 * one. The OK button rebuilds `paramlist` from the editable connections plus the untouched first
 * and last pairs, and the static Show methods copy that list back into the caller's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

using Point = System.Drawing.Point;
using DALVEREX.Genamo;
using Graphics = System.Drawing.Graphics;
using Font = System.Drawing.Font;
using Color = System.Drawing.Color;
using ContentAlignment = System.Drawing.ContentAlignment;

namespace Cam2d2
{
    public partial class BevelConnectForm : Form
    {
        /// <summary>
        /// Used to build the translucent solid drawn behind the edges.
        /// </summary>
        Region2d topsurface;
        Poly2d toppoly;
        Poly2d btmpoly;
        double thkns;
        /// <summary>
        /// Heights of the two levels: top edges and the upper ends of connections sit at z1, bottom
        /// edges and the lower ends at z2.
        /// </summary>
        double z1, z2;
        /// <summary>
        /// Pairs of (top polyline parameter, bottom polyline parameter); starts as the caller's
        /// list and is replaced by a new sorted list when OK is clicked.
        /// </summary>
        public List<Pair<double, double>> paramlist;

        /// <summary>
        /// Hover segment from CalcSnap: StartPoint is the picked point on the hovered edge, moved
        /// to a snap point when one is found, and EndPoint lies on the mouse ray.
        /// </summary>
        Line jigline;
        /// <summary>
        /// Rubber band drawn while connecting, from the anchor of jiglabelcon to the cursor ray.
        /// </summary>
        Line jiglinecon;
        /// <summary>
        /// Glyph labels at the hover point: jiglabel for an unsnapped point, jiglabelend for a
        /// snapped one, jiglabeldel over a deletable marker, and jiglabelcon at the fixed start of
        /// a connection in progress.
        /// </summary>
        devDept.Eyeshot.Control.Labels.ImageOnly jiglabel;
        devDept.Eyeshot.Control.Labels.ImageOnly jiglabelend;
        devDept.Eyeshot.Control.Labels.ImageOnly jiglabeldel;
        devDept.Eyeshot.Control.Labels.ImageOnly jiglabelcon;
        /// <summary>
        /// Entity under the cursor after the last mouse move, or the connection line when the
        /// cursor is over its marker; null when nothing is hovered.
        /// </summary>
        Entity selected;
        /// <summary>
        /// Colour `selected` had before it was painted yellow, written back at the start of the
        /// next mouse move.
        /// </summary>
        Color selcol = Color.Red;

        /// <summary>
        /// One ConEdges per polyline edge, in edge order, for the top and bottom levels.
        /// </summary>
        List<ConEdges> top = new List<ConEdges>();
        List<ConEdges> bot = new List<ConEdges>();
        /// <summary>
        /// Editable connections only; the first and last incoming pairs never enter this list.
        /// </summary>
        List<ConEdge> con = new List<ConEdge>();

        /// <summary>
        /// Map the displayed edge entities to their flattened models, so a picked entity tells its
        /// level; condict is keyed by the red midpoint marker, not by the connection line.
        /// </summary>
        Dictionary<Entity, ConEdges> topdict = new Dictionary<Entity, ConEdges>();
        Dictionary<Entity, ConEdges> botdict = new Dictionary<Entity, ConEdges>();
        Dictionary<Entity, ConEdge> condict = new Dictionary<Entity, ConEdge>();

        /// <summary>
        /// Polyline edge turned into straight 3D pieces at one height, used for ray picking because
        /// ShortestSegmentRayLine only handles straight segments.
        /// </summary>
        class ConEdges
        {
            public List<Line3d> segs = new List<Line3d>();
            public int id;
            public ConEdges(Arc2d c, double z, int idx)
            {
                id = idx;
                // Each arc of the flattened copy becomes one straight segment at height z.
                Poly2d flt = c.Flatten(0.01, FlattenMode.Both);
                for (int i = 0; i < flt.EdgeCount; i++)
                {
                    Arc2d ci = flt.Arc(i);
                    segs.Add(new Line3d(new Point3d(ci.Start.x, ci.Start.y, z),
                                        new Point3d(ci.End.x, ci.End.y, z)));
                }
            }
        }

        /// <summary>
        /// One editable connection: its parameters on the top and bottom polylines and the drawn
        /// line, whose StartPoint is its higher end and EndPoint its lower end.
        /// </summary>
        class ConEdge
        {
            public double top;
            public double bot;
            public Line ent;
            public ConEdge(double t, double b, Line ent)
            {
                top = t; bot = b;
                this.ent = ent;
            }
        }

        bool connecting;

        /// <summary>
        /// Setting the mode also shows or clears the translated hint in label1, so the mode is
        /// changed through this property rather than the field.
        /// </summary>
        private bool Connecting
        {
            get { return connecting; }
            set
            {
                connecting = value;
                label1.Text = (connecting ? DALVEREX.DORROTRA.LTF.ESCOrSpaceClosestCon : "");
            }
        }

        /// <summary>
        /// Takes explicit heights and passes on z1 - z2 as the thickness, e.g. z1 = 5 and z2 = -3
        /// give 8.
        /// </summary>
        public BevelConnectForm(Region2d topsurface, Poly2d toppoly, Poly2d btmpoly,
                                List<Pair<double, double>> paramlist,
                double z1, double z2)
        {
            this.z1 = z1;
            this.z2 = z2;
            Init(topsurface, toppoly, btmpoly, z1 - z2, paramlist);
        }

        /// <summary>
        /// Places the top at 0 and the bottom at -thkns, e.g. thkns = 8 gives z1 = 0 and z2 = -8.
        /// </summary>
        public BevelConnectForm(Region2d topsurface, Poly2d toppoly, Poly2d btmpoly,
                                double thkns, List<Pair<double, double>> paramlist)
        {
            z1 = 0;
            z2 = -thkns;
            Init(topsurface, toppoly, btmpoly, thkns, paramlist);
        }

        private void Init(Region2d topsurface, Poly2d toppoly, Poly2d btmpoly,
                          double thkns, List<Pair<double, double>> paramlist)
        {
            // Must run first, because the translation and viewport setup below work on the
            // controls it creates.
            InitializeComponent();
            DALVEREX.DORROTRA.Translator.TranslateForm(this, true);
            this.topsurface = topsurface;
            this.toppoly = toppoly;
            this.btmpoly = btmpoly;
            this.thkns = thkns;
            this.paramlist = paramlist;
            Eyeshot.InitEyeshot(singleViewportLayout1);
            singleViewportLayout1.ActiveViewport.OriginSymbol.Visible = false;
            singleViewportLayout1.Rendered.SilhouettesDrawingMode = devDept.Eyeshot.silhouettesDrawingType.None;
            singleViewportLayout1.Rendered.ShowEdges = false;
            // Mouse handlers are attached here rather than in the designer; the larger pick box
            // makes thin edges and the marker points easier to hit.
            singleViewportLayout1.MouseMove += singleViewportLayout1_MouseMove;
            singleViewportLayout1.MouseDown += singleViewportLayout1_MouseDown;
            singleViewportLayout1.PickBoxSize = 20;
        }

        /// <summary>
        /// Runs the dialog modally and, only on OK, copies the edited pairs into the caller's own
        /// list in place, so callers holding that reference see the result; on Cancel the list is
        /// left as it was.
        /// </summary>
        public static DialogResult Show(Region2d topsurface, Poly2d toppoly, Poly2d btmpoly,
                double thkns, List<Pair<double, double>> paramlist)
        {
            DialogResult ret = DialogResult.Cancel;
            using (BevelConnectForm bvf = new BevelConnectForm(topsurface, toppoly, btmpoly, thkns, paramlist))
            {
                ret = bvf.ShowDialog();
                if (ret == DialogResult.OK)
                {
                    // Clearing is harmless here because button1_Click replaced bvf.paramlist with
                    // a new list, so the list being copied is not the one being emptied.
                    paramlist.Clear();
                    foreach (Pair<double, double> ct in bvf.paramlist) { paramlist.Add(ct); }
                }
            }
            return ret;
        }

        /// <summary>
        /// Same as the other Show, but with explicit top and bottom heights.
        /// </summary>
        public static DialogResult Show(Region2d topsurface, Poly2d toppoly, Poly2d btmpoly,
        List<Pair<double, double>> paramlist, double z1, double z2)
        {
            DialogResult ret = DialogResult.Cancel;
            using (BevelConnectForm bvf = new BevelConnectForm(topsurface, toppoly, btmpoly, paramlist, z1, z2))
            {
                ret = bvf.ShowDialog();
                if (ret == DialogResult.OK)
                {
                    paramlist.Clear();
                    foreach (Pair<double, double> ct in bvf.paramlist) { paramlist.Add(ct); }
                }
            }
            return ret;
        }

        private void BevelConnectForm_Shown(object sender, EventArgs e)
        {
            // When CreateSolidNull returns null no solid is drawn; the solid is semi-transparent
            // and unselectable so picks reach the edges behind it.
            Solid solid = Eyeshot.CreateSolidNull(topsurface);
            if (solid != null)
            {
                solid.Color = Color.FromArgb(200, Color.Green);
                solid.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                solid.Selectable = false;
                singleViewportLayout1.Entities.Add(new MySolid(solid));
            }

            // The jig line and labels are added once, hidden and unselectable, and afterwards only
            // moved and toggled by the mouse handlers.
            jigline = new Line(new Point3D(0, 0, 0), new Point3D(1, 0, 0));
            jigline.Color = Color.Yellow;
            jigline.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
            jigline.LineWeight = 2;
            jigline.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
            jigline.Visible = false;
            jigline.Selectable = false;
            singleViewportLayout1.Entities.Add(jigline);


            jiglinecon = new Line(new Point3D(0, 0, 0), new Point3D(1, 0, 0));
            jiglinecon.Color = Color.Green;
            jiglinecon.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
            jiglinecon.LineWeight = 2;
            jiglinecon.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
            jiglinecon.Visible = false;
            jiglinecon.Selectable = false;
            singleViewportLayout1.Entities.Add(jiglinecon);

            jiglabel = new devDept.Eyeshot.Control.Labels.ImageOnly(devDept.Geometry.Point3D.Origin, DALVEREX.DORROTRA.Glyphs.Qual4);
            jiglabel.Alignment = ContentAlignment.MiddleCenter;
            jiglabel.Visible = false;
            jiglabel.Selectable = false;
            singleViewportLayout1.ActiveViewport.Labels.Add(jiglabel);

            jiglabelend = new devDept.Eyeshot.Control.Labels.ImageOnly(devDept.Geometry.Point3D.Origin, DALVEREX.DORROTRA.Glyphs.Qual2);
            jiglabelend.Alignment = ContentAlignment.MiddleCenter;
            jiglabelend.Visible = false;
            jiglabelend.Selectable = false;
            singleViewportLayout1.ActiveViewport.Labels.Add(jiglabelend);

            jiglabeldel = new devDept.Eyeshot.Control.Labels.ImageOnly(devDept.Geometry.Point3D.Origin, DALVEREX.DORROTRA.Glyphs.stdbtn_erase);
            jiglabeldel.Alignment = ContentAlignment.MiddleCenter;
            jiglabeldel.Visible = false;
            jiglabeldel.Selectable = false;
            singleViewportLayout1.ActiveViewport.Labels.Add(jiglabeldel);

            jiglabelcon = new devDept.Eyeshot.Control.Labels.ImageOnly(devDept.Geometry.Point3D.Origin, DALVEREX.DORROTRA.Glyphs.Qual3);
            jiglabelcon.Alignment = ContentAlignment.MiddleCenter;
            jiglabelcon.Visible = false;
            jiglabelcon.Selectable = false;
            singleViewportLayout1.ActiveViewport.Labels.Add(jiglabelcon);

            // Each top edge is drawn as a Line or a three-point Arc at z1 and mapped in topdict to
            // the ConEdges built from the same edge index.
            for (int i = 0; i < toppoly.EdgeCount; i++)
            {
                Arc2d a = toppoly.Arc(i);
                top.Add(new ConEdges(a, z1, i));
                Entity edge = null;
                if (a.Linear)
                {
                    edge = new Line(new Point3D(a.Start.x, a.Start.y, z1),
                        new Point3D(a.End.x, a.End.y, z1));
                }
                else
                {
                    edge = new Arc(new Point3D(a.Start.x, a.Start.y, z1),
                                new Point3D(a.MidPoint.x, a.MidPoint.y, z1),
                                new Point3D(a.End.x, a.End.y, z1), false);
                }
                edge.Color = Color.Blue;
                edge.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                edge.LineWeight = 2;
                edge.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                if (edge != null) { singleViewportLayout1.Entities.Add(edge); topdict[edge] = top[top.Count - 1]; }
            }
            // Bottom edges get the same treatment at z2, mapped in botdict.
            for (int i = 0; i < btmpoly.EdgeCount; i++)
            {
                Arc2d a = btmpoly.Arc(i);
                bot.Add(new ConEdges(a, z2, i));
                Entity edge = null;
                if (a.Linear)
                {
                    edge = new Line(new Point3D(a.Start.x, a.Start.y, z2),
                                 new Point3D(a.End.x, a.End.y, z2));
                }
                else
                {
                    edge = new Arc(new Point3D(a.Start.x, a.Start.y, z2),
                                new Point3D(a.MidPoint.x, a.MidPoint.y, z2),
                                new Point3D(a.End.x, a.End.y, z2), false);
                }
                edge.Color = Color.Blue;
                edge.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                edge.LineWeight = 2;
                edge.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                if (edge != null) { singleViewportLayout1.Entities.Add(edge); botdict[edge] = bot[bot.Count - 1]; }
            }

            // Draws one line per incoming pair from the top point at its first parameter to the
            // bottom point at its second; only interior pairs get a red marker and a ConEdge,
            // while the first and last stay green and cannot be edited. With four pairs, indices 1
            // and 2 are editable; with two or fewer, none are.
            int i1 = 0;
            foreach (Pair<double, double> p in paramlist)
            {
                Point2d tp = toppoly.Eval(p.First);
                Point2d bp = btmpoly.Eval(p.Second);
                Line ll = new Line(new Point3D(tp.x, tp.y, z1),
                                    new Point3D(bp.x, bp.y, z2));
                ll.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                ll.LineWeight = 2;
                ll.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                // Lines are unselectable; the midpoint marker is the pick target for deleting a
                // connection.
                ll.Selectable = false;
                if (i1 > 0 && i1 < paramlist.Count - 1)
                {
                    devDept.Eyeshot.Entities.Point pp = new devDept.Eyeshot.Entities.Point(ll.MidPoint);
                    pp.Color = Color.Red;
                    pp.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
                    singleViewportLayout1.Entities.Add(pp);

                    con.Add(new ConEdge(p.First, p.Second, ll));
                    condict[pp] = con[con.Count - 1];
                    ll.Color = Color.Red;
                }
                else
                {
                    ll.Color = Color.Green;
                }
                singleViewportLayout1.Entities.Add(ll);
                i1++;
            }
            singleViewportLayout1.ZoomFit();
            singleViewportLayout1.Refresh();
        }

        private void singleViewportLayout1_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the left button edits; other buttons are left to viewport navigation.
            if (e.Button != MouseButtons.Left) return;

            // A click on empty space cancels a connection in progress and makes every edge and
            // marker pickable again.
            if (selected == null)
            {
                foreach (KeyValuePair<Entity, ConEdges> c in topdict) { c.Key.Selectable = true; }
                foreach (KeyValuePair<Entity, ConEdges> c in botdict) { c.Key.Selectable = true; }
                foreach (KeyValuePair<Entity, ConEdge> c in condict) { c.Key.Selectable = true; }

                Connecting = false;
                jiglinecon.Visible = false;
                jiglabelcon.Visible = false;
                return;
            }

            // Second click: the anchor is the first picked point and jigline.StartPoint the
            // snapped point on the edge now hovered, which the first click restricted to the other
            // level.
            if (Connecting)
            {
                Point3d pt1 = new Point3d(jiglabelcon.AnchorPoint.X, jiglabelcon.AnchorPoint.Y, jiglabelcon.AnchorPoint.Z);
                Point3d pt2 = new Point3d(jigline.StartPoint.X, jigline.StartPoint.Y, jigline.StartPoint.Z);
                CreateConnection(pt1, pt2, selected);
            }
            else
            {
                // `selected` is the connection line when a marker is hovered, so a match here
                // means the click removes that connection's marker, line and record.
                foreach (KeyValuePair<Entity, ConEdge> ct in condict)
                {
                    if (object.ReferenceEquals(ct.Value.ent, selected))
                    {
                        singleViewportLayout1.Entities.Remove(ct.Key);
                        singleViewportLayout1.Entities.Remove(selected);
                        con.Remove(ct.Value);
                        condict.Remove(ct.Key);
                        jiglabeldel.Visible = false;

                        singleViewportLayout1.Invalidate();
                        selected = null;
                        return;
                    }
                }
                // First click on a top edge: top edges and markers are made unpickable so the next
                // pick can only land on a bottom edge, and the snapped point becomes the fixed
                // anchor.
                if (topdict.ContainsKey(selected))
                {
                    foreach (KeyValuePair<Entity, ConEdges> c in topdict) { c.Key.Selectable = false; }
                    foreach (KeyValuePair<Entity, ConEdge> c in condict) { c.Key.Selectable = false; }

                    Connecting = true;
                    jiglabelcon.AnchorPoint = jigline.StartPoint;
                    jiglabelcon.Visible = true;
                }
                else if (botdict.ContainsKey(selected))
                {
                    // Same for a bottom edge, leaving only top edges pickable.
                    foreach (KeyValuePair<Entity, ConEdges> c in botdict) { c.Key.Selectable = false; }
                    foreach (KeyValuePair<Entity, ConEdge> c in condict) { c.Key.Selectable = false; }

                    Connecting = true;
                    jiglabelcon.AnchorPoint = jigline.StartPoint;
                    jiglabelcon.Visible = true;
                }
            }
        }

        /// <summary>
        /// Finishes a connection between two picked points, where sel is the entity of the second
        /// pick. The points are ordered so p1 is the higher one, making the new line run top to
        /// bottom like the lines built in Shown; Snap relies on that when it uses StartPoint for
        /// top edges and EndPoint for bottom ones.
        /// </summary>
        private void CreateConnection(Point3d p1, Point3d p2, Entity sel)
        {
            bool swap = false;
            if (p1.z < p2.z)
            {
                Point3d tmp = new Point3d(p1);
                p1 = p2;
                p2 = tmp;
                swap = true;
            }
            // Restores pickability that was removed when the connection was started.
            foreach (KeyValuePair<Entity, ConEdges> c in topdict) { c.Key.Selectable = true; }
            foreach (KeyValuePair<Entity, ConEdges> c in botdict) { c.Key.Selectable = true; }
            foreach (KeyValuePair<Entity, ConEdge> c in condict) { c.Key.Selectable = true; }


            // Parameters come from the nearest point on each polyline in plan, using x and y only.
            // In the cases the handlers produce (top picked first then bottom with no swap, bottom
            // first then top with a swap, or the key handler with no swap) the branches take t1
            // from the higher point and b1 from the lower one.
            Point2d pt1 = new Point2d(p1.x, p1.y);
            Point2d pt2 = new Point2d(p2.x, p2.y);
            double t1 = 0, b1 = 0;
            if (topdict.ContainsKey(sel))
            {
                if (swap)
                {
                    t1 = toppoly.Param(toppoly.ClosestPoint(pt1));
                    b1 = btmpoly.Param(btmpoly.ClosestPoint(pt2));
                }
                else
                {
                    t1 = toppoly.Param(toppoly.ClosestPoint(pt2));
                    b1 = btmpoly.Param(btmpoly.ClosestPoint(pt1));
                }
            }
            else
            {
                if (swap)
                {
                    t1 = toppoly.Param(toppoly.ClosestPoint(pt2));
                    b1 = btmpoly.Param(btmpoly.ClosestPoint(pt1));
                }
                else
                {
                    t1 = toppoly.Param(toppoly.ClosestPoint(pt1));
                    b1 = btmpoly.Param(btmpoly.ClosestPoint(pt2));
                }
            }
            // The drawn line uses the picked points while the stored pair uses the closest-point
            // parameters; the midpoint marker is the key condict uses for this connection.
            Line l = new Line(new Point3D(p1.x, p1.y, p1.z),
                             new Point3D(p2.x, p2.y, p2.z));
            l.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
            l.LineWeight = 2;
            l.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
            l.Selectable = false;

            devDept.Eyeshot.Entities.Point pc = new devDept.Eyeshot.Entities.Point(l.MidPoint);
            pc.Color = Color.Red;
            pc.ColorMethod = devDept.Eyeshot.Entities.colorMethodType.byEntity;
            singleViewportLayout1.Entities.Add(pc);
            con.Add(new ConEdge(t1, b1, l));
            condict[pc] = con[con.Count - 1];

            l.Color = Color.Red;
            singleViewportLayout1.Entities.Add(l);

            jiglinecon.Visible = false;
            jiglabelcon.Visible = false;

            Connecting = false;
            singleViewportLayout1.Invalidate();
        }

        /// <summary>
        /// Rebuilds all hover feedback on each move: every hint is hidden and the previous
        /// highlight's colour restored first, so only the current hover shows and selcol never
        /// captures the yellow highlight.
        /// </summary>
        private void singleViewportLayout1_MouseMove(object sender, MouseEventArgs e)
        {

            if (jigline != null)
            {
                jigline.Visible = false;
                jiglinecon.Visible = false;
                jiglabel.Visible = false;
                jiglabelend.Visible = false;
                jiglabeldel.Visible = false;
            }

            if (selected != null)
                selected.Color = selcol;

            // While any button is held the hover is not updated, and `selected` keeps its last
            // value.
            if (e.Button != MouseButtons.None) return;

            // CalcSnap returns the shortest segment from the hovered entity to the mouse ray; when
            // it returns null, such as when every edge piece lies behind the camera, nothing is
            // highlighted.
            int id = singleViewportLayout1.GetEntityUnderMouseCursor(e.Location, true);
            if (id != -1)
            {
                Point3D cam = singleViewportLayout1.ActiveViewport.Camera.Location;
                Vector3d dir = CalcDir(e.Location);
                Line3d ss = CalcSnap(cam, dir, id);
                if (ss != null)
                {
                    jigline.StartPoint = new Point3D(ss.Start.x, ss.Start.y, ss.Start.z);
                    jigline.EndPoint = new Point3D(ss.End.x, ss.End.y, ss.End.z);
                    jigline.Visible = true;

                    Entity ent = singleViewportLayout1.Entities[id];
                    // Over a marker the target becomes the connection line, so that MouseDown can
                    // delete it.
                    if (condict.ContainsKey(ent))
                    {
                        ent = condict[ent].ent;
                        jiglabeldel.AnchorPoint = jigline.StartPoint;
                        jiglabeldel.Visible = true;
                    }
                    else if ((Control.ModifierKeys & Keys.Shift) != Keys.Shift)
                    {
                        // Without Shift the hover point snaps to the edge's ends, its midpoint or
                        // an existing connection end on the same level; holding Shift keeps the
                        // raw point on the edge.
                        Point3D snp;
                        if (Snap(ent, jigline.EndPoint, out snp))
                        {
                            jigline.StartPoint = snp;
                            jiglabelend.AnchorPoint = jigline.StartPoint;
                            jiglabelend.Visible = true;
                        }
                        else
                        {
                            jiglabel.AnchorPoint = jigline.StartPoint;
                            jiglabel.Visible = true;
                        }
                    }
                    else
                    {
                        jiglabel.AnchorPoint = jigline.StartPoint;
                        jiglabel.Visible = true;
                    }
                    jigline.Regen(.1);

                    // The colour is saved before painting yellow so the next move can restore it.
                    selected = ent;
                    selcol = ent.Color;
                    ent.Color = Color.Yellow;
                }
            }
            else
            {
                selected = null;
            }

            // While connecting, the rubber band runs from the anchor to the point on the cursor
            // ray nearest that anchor.
            if (Connecting)
            {
                Vector3d dir = CalcDir(e.Location);
                Point3d pt = CalcSnapToPoint(dir, jiglabelcon.AnchorPoint);

                jiglinecon.StartPoint = jiglabelcon.AnchorPoint;
                jiglinecon.EndPoint = new Point3D(pt.x, pt.y, pt.z);
                jiglinecon.Visible = true;
                jiglinecon.Regen(.1);
            }
            singleViewportLayout1.Invalidate();
        }

        /// <summary>
        /// Returns the point on the line through the camera along camdir that is closest to pos;
        /// the camera Far distance only gives the segment its extent, since the infinite-line
        /// closest point is used.
        /// </summary>
        private Point3d CalcSnapToPoint(Vector3d camdir, Point3D pos)
        {
            Point3D cam = singleViewportLayout1.ActiveViewport.Camera.Location;
            Point3d c1 = new Point3d(cam.X, cam.Y, cam.Z);
            Point3d pt = new Point3d(pos.X, pos.Y, pos.Z);
            Line3d l1 = new Line3d(c1, c1 + camdir * singleViewportLayout1.ActiveViewport.Camera.Far);
            return l1.ClosestPointInfinite(pt);
        }

        /// <summary>
        /// Picks the snap point for a hovered Line or Arc: whichever of start, end or midpoint is
        /// nearest the cursor on screen, then any existing connection end on the same level that is
        /// nearer in world distance. Returns true only when the chosen point is under 20 screen
        /// units from the cursor; snp is filled even when it returns false, and other entity types
        /// never snap.
        /// </summary>
        private bool Snap(Entity ent, Point3D pt, out Point3D snp)
        {
            snp = null;
            Point3D ss = null, se = null, sm = null;
            if (ent is Line)
            {
                Line l = (ent as Line);
                ss = l.StartPoint;
                se = l.EndPoint;
                sm = l.MidPoint;
            }
            else if (ent is Arc)
            {
                Arc l = (ent as Arc);
                ss = l.StartPoint;
                se = l.EndPoint;
                sm = l.MidPoint;
            }
            else
            {
                return false;
            }

            Point3D sss = singleViewportLayout1.WorldToScreen(ss);
            Point3D see = singleViewportLayout1.WorldToScreen(se);
            Point3D ssm = singleViewportLayout1.WorldToScreen(sm);
            Point3D spt = singleViewportLayout1.WorldToScreen(pt);
            Segment2D segs = new Segment2D(spt.X, spt.Y, sss.X, sss.Y);
            Segment2D sege = new Segment2D(spt.X, spt.Y, see.X, see.Y);
            Segment2D segm = new Segment2D(spt.X, spt.Y, ssm.X, ssm.Y);

            // len holds the world distance of the current choice so connection ends can be
            // compared against it. E.g. with screen distances start 30, end 12 and mid 40 the end
            // wins; a connection end replaces it only if it is nearer to pt in world space, and
            // the result snaps only if its screen distance is under 20.
            double len = pt.DistanceTo(ss);
            Segment2D seg = segs;
            snp = ss;
            if (sege.Length < seg.Length)
            {
                seg = sege;
                snp = se;
                len = pt.DistanceTo(snp);
            }
            if (segm.Length < seg.Length)
            {
                seg = segm;
                snp = sm;
                len = pt.DistanceTo(snp);
            }
            List<Point3D> closest = new List<Point3D>();
            // Connection lines start on the top level and end on the bottom one, so StartPoints
            // are candidates for top edges and EndPoints for bottom edges; connections on any edge
            // of that level are included.
            if (topdict.ContainsKey(ent))
            {
                closest.AddRange(con.Select(s => s.ent.StartPoint));
            }
            else if (botdict.ContainsKey(ent))
            {
                closest.AddRange(con.Select(s => s.ent.EndPoint));
            }

            foreach (Point3D cpt in closest)
            {
                double clen = pt.DistanceTo(cpt);
                if (clen < len)
                {
                    len = clen;
                    Point3D scpt = singleViewportLayout1.WorldToScreen(cpt);
                    seg = new Segment2D(spt.X, spt.Y, scpt.X, scpt.Y);
                    snp = cpt;
                }
            }
            return seg.Length < 20;
        }

        /// <summary>
        /// Turns a mouse position into a unit direction from the camera location: the negated z
        /// axis of the camera frame defines a plane one unit in front of the camera, the mouse is
        /// projected onto it with ScreenToPlane, and the direction runs from the camera location to
        /// that point.
        /// </summary>
        private Vector3d CalcDir(System.Drawing.Point point)
        {
            Point3D p;
            Vector3D x, y, z;
            singleViewportLayout1.ActiveViewport.Camera.GetFrame(out p, out x, out y, out z);
            z.Negate();
            Point3D campt = singleViewportLayout1.ActiveViewport.Camera.Location;
            campt += z;
            Plane pln = new Plane(campt, z);
            Point3D mpt;
            singleViewportLayout1.ScreenToPlane(point, pln, out mpt);
            Point3D cam = singleViewportLayout1.ActiveViewport.Camera.Location;
            Point3d c1 = new Point3d(cam.X, cam.Y, cam.Z);
            Vector3d dir = new Point3d(mpt.X, mpt.Y, mpt.Z) - c1;
            dir.Normalize();
            return dir;
        }

        /// <summary>
        /// Finds the shortest segment from the picked entity to the view ray, with Start on the
        /// entity and End on the ray. For an edge every flattened piece is tested and the shortest
        /// result kept; for a connection marker it is a zero-length segment at the marker. Returns
        /// null for entities in no map or when no piece gives a result.
        /// </summary>
        private Line3d CalcSnap(Point3D cam, Vector3d v, int id)
        {
            Entity ent = singleViewportLayout1.Entities[id];
            Point3d c1 = new Point3d(cam.X, cam.Y, cam.Z);
            Line3d ss = null;
            if (topdict.ContainsKey(ent))
            {
                foreach (Line3d line in topdict[ent].segs)
                {
                    Line3d line1 = ShortestSegmentRayLine(c1, v, line);
                    if (line1 != null)
                    {
                        if (ss == null || line1.Length < ss.Length) ss = line1;
                    }
                }
            }
            if (botdict.ContainsKey(ent))
            {
                foreach (Line3d line in botdict[ent].segs)
                {
                    Line3d line1 = ShortestSegmentRayLine(c1, v, line);
                    if (line1 != null)
                    {
                        if (ss == null || line1.Length < ss.Length) ss = line1;
                    }
                }
            }
            if (condict.ContainsKey(ent))
            {
                var pos = (ent as devDept.Eyeshot.Entities.Point).Position;
                Point3d p = new Point3d(pos.X, pos.Y, pos.Z);
                ss = new Line3d(p, p);
            }
            return ss;
        }

        /// <summary>
        /// Returns the segment joining the closest points of two infinite lines, Start on line1 (p0
        /// + t·v) and End on line2 (p2 + f·u), from the two equations that make the joining vector
        /// perpendicular to both directions. Null when either line has almost zero length or they
        /// are almost parallel (den = |u|²|v|² − (u·v)² near zero); t and f are not limited to
        /// 0..1.
        /// </summary>
        private Line3d ShortestSegment(Line3d line1, Line3d line2)
        {
            Vector3d p0 = line1.Start.ToVector();
            Vector3d p1 = line1.End.ToVector();
            Vector3d p2 = line2.Start.ToVector();
            Vector3d u = line2.End.ToVector() - p2;
            if (Calc.AlmostZero(u.Length)) return null;

            Vector3d v = p1 - p0;
            if (Calc.AlmostZero(v.Length)) return null;

            Vector3d w = p0 - p2;

            // E.g. line1 (0,0,0)-(0,1,0) and line2 (1,5,2)-(2,5,2): w = (-1,-5,-2), s1 = -1, s2 =
            // 0, s3 = -5, d1 = d2 = 1, d3 = 0, den = 1, num = 5, so t = 5, f = -1 and the result
            // is (0,5,0)-(0,5,2).
            double s1 = w.Dot(u), s2 = u.Dot(v), s3 = w.Dot(v);
            double d1 = u.Dot(u), d2 = v.Dot(v), d3 = v.Dot(u) * v.Dot(u);
            double den = d2 * d1 - d3;
            if (Calc.AlmostZero(den)) return null;

            double num = s1 * s2 - s3 * d1;
            double t = num / den;
            double f = (s1 + s2 * t) / d1;
            Vector3d res1 = p0 + t * v;
            Vector3d res2 = p2 + f * u;
            return new Line3d(res1.ToPoint(), res2.ToPoint());
        }

        /// <summary>
        /// Limits the closest-point segment between a ray and a finite segment to that segment. It
        /// is rejected when both ends project behind the ray origin. When line.Param puts the
        /// closest point past 1 or below 0, that end of the segment becomes Start, while End keeps
        /// the ray point found for the unclamped position.
        /// </summary>
        private Line3d ShortestSegmentRayLine(Point3d ray0, Vector3d rayDir, Line3d line)
        {
            double p0 = (line.Start - ray0).Dot(rayDir);
            double p1 = (line.End - ray0).Dot(rayDir);
            if (p0 < 0 && p1 < 0) return null;
            // The ray is given as a line one unit long from its origin; ShortestSegment treats it
            // as infinite.
            Line3d ray = new Line3d(ray0, ray0 + rayDir.ToPoint());
            Line3d ss = ShortestSegment(line, ray);
            if (ss == null) return null;
            double t = line.Param(ss.Start);
            if (t > 1.0) return new Line3d(line.End, ss.End);
            if (t < 0.0) return new Line3d(line.Start, ss.End);
            return ss;
        }

        /// <summary>
        /// Runs before the dialog closes with OK, the button's DialogResult. Rebuilds the pairs
        /// from the editable connections plus the original first and last pairs, sorted by top
        /// parameter and, when Calc.Equals finds those equal, by bottom parameter. E.g. connections
        /// (0.7, 0.4) and (0.2, 0.9) with ends (0, 0) and (1, 1) give (0, 0), (0.2, 0.9), (0.7,
        /// 0.4), (1, 1).
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            List<Pair<double, double>> newparams = new List<Pair<double, double>>();
            foreach (ConEdge ee in con) { newparams.Add(new Pair<double, double>(ee.top, ee.bot)); }
            // paramlist must hold at least one pair here; with exactly one, that pair is added
            // twice.
            newparams.Add(paramlist[0]);
            newparams.Add(paramlist[paramlist.Count - 1]);
            newparams.Sort((a, b) => !Calc.Equals(a.First, b.First) ? a.First.CompareTo(b.First) : a.Second.CompareTo(b.Second));
            // A new list rather than an edited one keeps the result apart from the caller's list,
            // which Show clears before copying.
            paramlist = newparams;
        }

        private void singleViewportLayout1_KeyDown_1(object sender, KeyEventArgs e)
        {
            // Return or Space finishes a pending connection without a second pick: the anchor's
            // plan position is projected onto both polylines and the two points are joined at z1
            // and z2.
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Space)
            {
                if (Connecting)
                {
                    Point2d pt1 = new Point2d(jiglabelcon.AnchorPoint.X, jiglabelcon.AnchorPoint.Y);
                    Point2d spt1 = toppoly.ClosestPoint(pt1);
                    Point2d spt2 = btmpoly.ClosestPoint(pt1);
                    Point3d sp1 = new Point3d(spt1.x, spt1.y, z1);
                    Point3d sp2 = new Point3d(spt2.x, spt2.y, z2);

                    // Any bottom edge serves as sel, so CreateConnection treats the second point
                    // as the bottom one; the loop only takes the first entry, and nothing happens
                    // if there are no bottom edges.
                    foreach (var kvp in botdict)
                    {
                        CreateConnection(sp1, sp2, kvp.Key);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes every editable connection's marker, line and record and resets the connecting
        /// and hover state; the first and last green lines are not in condict and stay.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            foreach (var kvp in condict)
            {
                singleViewportLayout1.Entities.Remove(kvp.Key);
                singleViewportLayout1.Entities.Remove(kvp.Value.ent);
            }
            con.Clear();
            condict.Clear();

            foreach (KeyValuePair<Entity, ConEdges> c in topdict) { c.Key.Selectable = true; }
            foreach (KeyValuePair<Entity, ConEdges> c in botdict) { c.Key.Selectable = true; }
            foreach (KeyValuePair<Entity, ConEdge> c in condict) { c.Key.Selectable = true; }

            Connecting = false;
            jigline.Visible = false;
            jiglinecon.Visible = false;
            jiglabel.Visible = false;
            jiglabelend.Visible = false;
            jiglabeldel.Visible = false;
            selected = null;

            singleViewportLayout1.Invalidate();
        }
    }
}
