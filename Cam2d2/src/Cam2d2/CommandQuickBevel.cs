/*
 * Runs an interactive command that bevels a picked stretch of a part's contour or other-object
 * poly. The user sets a tilt angle and piercing type in a dialog, then picks a start node, an end
 * node and, for closed polys, a side, followed by lead-in and lead-out points. Execute loops over
 * GetPieceToCut, which snaps picks to a table of every part node in world coordinates that
 * BuildPointLUT builds once. Each piece is cut on a duplicate of the poly appended to the part,
 * chamfered by UpdateChamfer and given leads through InputLead and PickLead. FullCopyPart copies a
 * part the first time it is touched, and the copy goes into the drawing only if lead input
 * succeeds. A second command makes every part whose PartInstance shares a guid point at one
 * instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using Turtle;


namespace Cam2d2
{
    /// <summary>
    /// Plain data holder pairing a part entity node with one of its polys, the list it came from,
    /// that poly's index and extents, and two flags.
    /// </summary>
    public class QuickGeometry
    {
        public LinkListNode<Entity> entity;
        public CuttingSource source;
        public int index;
        public Poly2d geom;
        public bool isreplaced;
        public Extents2d extents;
        public bool used;
    }

    /// <summary>
    /// Dialog form that is also the command; Execute reads its controls while the user picks
    /// geometry.
    /// </summary>
    public class CommandQuickBevel : Form, IUserCommand
    {
        private IContainer components;
        private Label label2;
        /// <summary>
        /// Tilt angle in radians. Its sign picks a top or bottom bevel in UpdateChamfer and sets
        /// the side of the preview marker in PickLead.
        /// </summary>
        public UniEdit AngleEdit;
        private Button button1;
        private Button button2;
        public PiercingCombo PiercingCombo;
        /// <summary>
        /// When checked, Execute turns off VerticalPiercing on each new lead.
        /// </summary>
        private CheckBox TiltedPiercing;

        public CommandQuickBevel()
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
        }
        /// <summary>
        /// Supplies the command name and its fixed id; shortkey is left as passed in.
        /// </summary>
        public void GetCommandInfo(
                        out string name
                        , out string unique_id
                        , ref ShortCutEx shortkey)
        {
            name = LTF.QuickBevel;
            unique_id = "b3c62e57-6734-42e2-9f57-685d7384e839";
        }

        /// <summary>
        /// Builds a copy of the part entity with its own PartInstance and its own PartDef object.
        /// It then refills the operations list with copies of each original operation that point at
        /// the new PartDef, so geometry Execute appends goes to the copy's definition.
        /// </summary>
        private EntityPart FullCopyPart(LinkListNode<Entity> workpart)
        {
            EntityPart ep = workpart.Data as EntityPart;

            EntityPart ep_new = new EntityPart(ep);
            ep_new.Part = new PartInstance(ep.Part, true);
            ep_new.Part.Part = new PartDef(ep.Part.Part);
            // Cleared before re-adding so the list holds only the copies made below.
            ep_new.Part.OperationsClear();
            foreach (PrepBase pb in ep.Part.Operations)
            {
                PrepBase pb_new = pb.Copy();
                ep_new.Part.OperationsAdd(pb_new);
                // Each copied operation must refer to the new PartDef, because Execute adds
                // geometry only there.
                pb_new.Part = ep_new.Part.Part;
            }

            return ep_new;
        }

        /// <summary>
        /// Checks the sketch tool and material/machine, then loads the dialog settings and saves
        /// them on OK. It keeps asking for pieces until GetPieceToCut returns false, so any cancel
        /// or failed snap ends the loop.
        /// </summary>
        public void Execute()
        {
            if (!CoreAPI.ToggleSketchToolIfNecessary(DrawingSpace.Model))
                return;

            Material2 mat;
            Machine2 mac;
            if (!CamAPI.GetMatMac(out mat, out mac))
                return;

            // Every node of every part in world coordinates. The table is built once, so polys
            // appended during this run are not snap targets.
            List<CutEndPt> pts = BuildPointLUT();

            // Holds the copies made during this run. A part is copied whenever its node's data is
            // not in this set.
            Set<EntityPart> modifiedSet = new Set<EntityPart>();

            // No part nodes at all means there is nothing to pick.
            if (pts.Count <= 0)
            {
                MessageBox.Show(LTF.NotPossible);
                return;
            }

            LinkListNode<Entity> partnode;
            int cntrindex;
            double startpar;
            double parlen;
            int startindex, endindex;
            CuttingSource cuttingSource;

            using (UserConfig uc = new UserConfig(LTF.QuickBevel, false, false))
            {
                // Defaults to 45 degrees as radians (PI*45/180 ≈ 0.785).
                this.AngleEdit.Value = uc.Real("AngleEdit", Math.PI * 45 / 180);
                this.PiercingCombo.SelectedPiercingType = (PiercingType) uc.Int("TabTypeEdit", 1);
                this.TiltedPiercing.Checked = uc.Bool("TiltedPiercing", false);
            }

            if (ShowDialog() == DialogResult.OK)
            {
                using (UserConfig uc = new UserConfig(LTF.QuickBevel, false, false))
                {
                    uc["AngleEdit"] = AngleEdit.Value;
                    uc["TabTypeEdit"] = (int)this.PiercingCombo.SelectedPiercingType;
                    uc["TiltedPiercing"] = this.TiltedPiercing.Checked;
                }


                // parlen is signed: a negative value means the piece runs backward from the start
                // node, and both UpdateChamfer and InputLead receive this as parlen < 0.
                while (GetPieceToCut(pts, out partnode, out cntrindex, out cuttingSource, out startpar, out parlen, out startindex, out endindex))
                {
                    bool addedPart = false;
                    EntityPart workpart = partnode.Data as EntityPart;

                    // If the node already holds a copy made in this run, that copy is edited in
                    // place instead of being copied again.
                    if (!modifiedSet.Contains(workpart))
                    {
                        EntityPart ep_new = FullCopyPart(partnode);
                        modifiedSet.Add(ep_new);
                        addedPart = true;
                        workpart = ep_new;
                    }

                    Lead lead = new Lead();
                    PrepCut partLine = null;
                    PartPoly qg = null;

                    // The picked poly is duplicated and appended to the same list, and the new cut
                    // refers to the appended index. The chamfer values set later go on the
                    // duplicate, and the original poly keeps its own.
                    if (cuttingSource == CuttingSource.Contour)
                    {
                        qg = workpart.Part.Part.Geometry[cntrindex];
                        qg = new PartPoly(qg, true);
                        // Read before Add, so it equals the position where the duplicate lands.
                        int other_index = workpart.Part.Part.Geometry.Count;
                        workpart.Part.Part.Geometry.Add(qg);
                        partLine = new PrepCut(workpart.Part.Part, cuttingSource, other_index, startpar, parlen, lead, Compensation.Off, LTF.Tab);
                    }
                    else
                    {
                        qg = workpart.Part.Part.OtherObjects[cntrindex];
                        qg = new PartPoly(qg, true);
                        int other_index = workpart.Part.Part.OtherObjects.Count;
                        workpart.Part.Part.OtherObjects.Add(qg);
                        partLine = new PrepCut(workpart.Part.Part, cuttingSource, other_index, startpar, parlen, lead, Compensation.Off, LTF.Tab);
                    }

                    UpdateChamfer(partLine, qg, AngleEdit.Value, startindex, endindex, parlen < 0, mat);

                    Poly2d p, r;
                    // Half the tool diameter is passed for both radius arguments. The returned
                    // path c is what the leads are picked against.
                    PartPoly c = partLine.Cutting(out p, out r, mac.ToolDiameter * 0.5, mac.ToolDiameter * 0.5, true);


                    // Passes the whole path (start 0, length 1) in the part's world placement.
                    if (InputLead(ref lead, 0, 1, c, this.PiercingCombo.SelectedPiercingType, workpart.Matrix, parlen < 0, mat.Thickness, cuttingSource))
                    {
                        // Overrides the true that InputLead sets.
                        lead.VerticalPiercing = !this.TiltedPiercing.Checked;

                        // Only a fresh copy needs swapping into the drawing. The swap happens only
                        // after the leads are accepted, so a cancelled lead leaves the original
                        // entity in place.
                        if (addedPart)
                        {
                            CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, partnode, workpart);
                        }

                        partLine.Lead = lead;
                        workpart.Part.OperationsAdd(partLine);
                        workpart.Part.Uncache();
                        CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                    }
                    else if (!addedPart)
                    {
                        if (cuttingSource == CuttingSource.Contour)
                        {
                            workpart.Part.Part.Geometry.RemoveAt(workpart.Part.Part.Geometry.Count - 1);
                        }
                        else
                        {
                            workpart.Part.Part.OtherObjects.RemoveAt(workpart.Part.Part.OtherObjects.Count - 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns the lead-in and lead-out picks into a Lead whose angles are measured against the
        /// path. Each picked absolute angle is offset by the tangent at that end. For example, if
        /// the first edge starts heading east (tangent 0) and the point is picked due west of the
        /// start, the angle is PI, giving PI − 0 + PI = 2PI, a lead in line with the path. Backward
        /// pieces negate both angles. Returns false if either pick is cancelled.
        /// </summary>
        private bool InputLead(ref Lead thelead, double startparam, double paramlen, PartPoly qg, PiercingType ptype, Matrix2d mat, bool backward, double thickness, CuttingSource cuttingSource)
        {
            Poly2d cutpol = qg.SubPoly(startparam, paramlen).ToPoly();

            cutpol.Transform(mat);
            cutpol.Clean();

            // The tangent leaving the last edge is used for the lead-out; the first edge's start
            // tangent is used for the lead-in.
            double oldstarttanang = cutpol.Arc(cutpol.EdgeCount - 1).EndTangent;
            double oldendtanang = cutpol.Arc(0).StartTangent;
            double newstarttanang = oldendtanang + Math.PI;
            double newendtanang = oldstarttanang;



            double lenleadin;
            if (!PickLead(cutpol.Start, out lenleadin, out newstarttanang, cutpol, true, thickness, backward, true))
            {
                return false;
            }


            newstarttanang = newstarttanang - oldendtanang + Math.PI;
            if (backward)
            {
                newstarttanang = -newstarttanang;
            }

            double lenleadout;
            // Measured from the path end. PickLead has already inserted the lead-in point at the
            // front of cutpol, so this preview shows it.
            if (!PickLead(cutpol.End, out lenleadout, out newendtanang, cutpol, false, thickness, backward, false))
            {
                return false;
            }

            newendtanang = oldstarttanang - newendtanang;
            if (backward)
            {
                newendtanang = -newendtanang;
            }

            thelead = new Lead(LTF.Lead, lenleadin, 0, newstarttanang, lenleadout, 0, newendtanang, 0, ptype);
            thelead.VerticalPiercing = true;

            return true;
        }

        /// <summary>
        /// Asks for one lead point from frompt with a rubber-band preview. On OK it returns the
        /// point's distance and absolute angle from frompt; on Default it returns zero length and
        /// angle; otherwise it returns false. On either success the point is inserted at the front
        /// of cutpol, which changes what later previews draw.
        /// </summary>
        private bool PickLead(Point2d frompt, out double len, out double angle, Poly2d cutpol, bool leadin, double thickness, bool backward, bool sketchToolSample)
        {
            string prompt = leadin ? LTF.SpecifyLeadin : LTF.SpecifyLeadout;
            len = 0.0;
            angle = 0.0;

            CoreAPI.CurrentDrawing.Variables.LastPoint = new Point2d(frompt);
            double tiltangle = AngleEdit.Value;
            // Horizontal offset of the bevel across the sheet, thickness × tan(tilt). For example,
            // thickness 10 at 45° gives 10, while a tilt of 0 gives 0 and no side marker is drawn.
            double veclen = Math.Abs(thickness * Math.Tan(tiltangle));


            Point2d cpt;
            InputResult retcode = CoreAPI.GetPoint(out cpt, frompt, prompt,
                delegate (XORDrawer tracker)
                {
                    double dist = frompt.Distance(tracker.TrackingPoint);
                    CoreAPI.TemporaryInfoText = Format.DistToString(CoreAPI.CurrentDrawing, dist, false, true);
                    tracker.SetPen(false, 3, 0xFF0000);
                    tracker.DrawWorldPoly(cutpol);

                    tracker.SetPen(false, 5, ColorUtil.DORROTRAIntToRGB(CadColor.Foreground));
                    tracker.DrawWorldLine(frompt, frompt.Polar(frompt.Angle(tracker.TrackingPoint), dist));

                    tracker.SetPen(false, 0, 0xFFFFFF);

                    // Draws a marker from the path start at right angles to the first edge to show
                    // which side the bevel leans to. A negative tilt and a backward run each flip
                    // the side.
                    if (sketchToolSample && Math.Abs(veclen) > .001)
                    {
                        Vector2d dirvec = Vector2d.CreateFromAngleAndLength(cutpol.Arc(0).StartTangent, veclen);
                        int dirsign = 1;
                        if (tiltangle < 0)
                        { dirsign = -dirsign; }
                        if (backward)
                        { dirsign = -dirsign; }

                        if (dirsign == 1)
                        {
                            dirvec.Rotate270();
                        }
                        else
                        {
                            dirvec.Rotate90();
                        }

                        tracker.DrawWorldLine(cutpol.Start.x, cutpol.Start.y, cutpol.Start.x + dirvec.x, cutpol.Start.y + dirvec.y);
                    }
                }, frompt, GetPointFlags.SetLastPoint);

            if (retcode == InputResult.OK)
            {
                len = frompt.Distance(cpt);
                angle = frompt.Angle(cpt);
                cutpol.Points.Insert(0, new PolyPoint2d(cpt));
                return true;
            }
            else if (retcode == InputResult.Default)
            {
                len = 0;
                angle = 0;
                cutpol.Points.Insert(0, new PolyPoint2d(cpt));
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sets a normal bevel with one bevel entry at parameter 0 and writes the same chamfer
        /// values onto nodes from the start node round to the node before the end node. A positive
        /// tilt sets the top angle and top height = thickness. A negative tilt sets the bottom
        /// angle to -tilt and bottom height = thickness. Zero counts as Bottom with every angle
        /// zero.
        /// </summary>
        private void UpdateChamfer(PrepCut pc, PartPoly pply, double tiltangle, int startindex, int endindex, bool backward, Material2 mat)
        {
            BevelEnum be;
            if (tiltangle > 0)
            {
                be = BevelEnum.Top;
            }
            else
            {
                be = BevelEnum.Bottom;
            }
            pc.bevel = BevelMode.NormalBevel;

            int numpoints = pply.NodeCount;

            double angles;
            double angleb;
            double heightt;
            double heightb;
            if (tiltangle < 0)
            {
                angles = -tiltangle;
                angleb = 0;
                heightb = mat.Thickness;
                heightt = 0.0;
            }
            else
            {
                angles = 0;
                angleb = tiltangle;
                heightb = 0;
                heightt = mat.Thickness;
            }

            bool first = true;
            pc.bevelinfo.Clear();
            pc.bevelinfo.Add(new Pair<double, BevelEnum>(0, be));
            if (backward)
            {
                // Backward pieces start at endindex and climb to startindex, so nodes are visited
                // in increasing index order, wrapping through the modulo.
                for (int index = endindex; index != startindex || first; index = (index + 1) % numpoints)
                {
                    pply[index].Chamfer.AngleTop = angleb;
                    pply[index].Chamfer.AngleBottom = angles;
                    pply[index].Chamfer.HeightTop = heightt;
                    pply[index].Chamfer.HeightBottom = heightb;
                    first = false;
                }
            }
            else
            {
                // first forces one pass, so equal indexes cover every node. For example, with 5
                // nodes, start 3 and end 1 visit 3, 4, 0 and stop at 1, while start 3 and end 3
                // visit 3, 4, 0, 1, 2.
                for (int index = startindex; index != endindex || first; index = (index + 1) % numpoints)
                {
                    pply[index].Chamfer.AngleTop = angleb;
                    pply[index].Chamfer.AngleBottom = angles;
                    pply[index].Chamfer.HeightTop = heightt;
                    pply[index].Chamfer.HeightBottom = heightb;
                    first = false;
                }
            }
        }
        /// <summary>
        /// Asks for a start node, an end node on the same poly and, for closed polys, a side. It
        /// returns the start parameter and a signed length, with one whole loop counted as
        /// parameter length 1. It returns false on cancel, on a failed snap or on a zero-length
        /// open piece.
        /// </summary>
        private bool GetPieceToCut(List<CutEndPt> snappts, out LinkListNode<Entity> partnode, out int cntrindex, out CuttingSource cuttingSource, out double startpar, out double parlen, out int startindex, out int endindex)
        {
            partnode = null;
            cntrindex = 0;
            startpar = 0.0;

            parlen = 0;
            startindex = endindex = 0;
            cuttingSource = CuttingSource.None;

            Point2d firstPosition;
            InputResult v = CoreAPI.GetPoint(out firstPosition, null, LTF.SpecifyStart,
                delegate (XORDrawer tracker)
                {
                    CutEndPt first_cep
                        = FindCutStartEndPoint(tracker.TrackingPoint, snappts, null);
                    if (first_cep != null)
                        tracker.DrawWorldLine(tracker.TrackingPoint, first_cep);
                }, null, GetPointFlags.SetLastPoint);

            if (v != InputResult.OK)
            {
                return false;
            }

            CutEndPt first = FindCutStartEndPoint(firstPosition, snappts, null);
            if (first == null)
                return false;

            Point2d lastPt;
            v = CoreAPI.GetPoint(out lastPt, firstPosition, LTF.SpecifyEnd + "/" + LTF.Close + ",.",
                delegate (XORDrawer tracker)
                {
                    CutEndPt last_cep = FindCutStartEndPoint(tracker.TrackingPoint, snappts, first);
                    if (last_cep != null)
                        tracker.DrawWorldLine(tracker.TrackingPoint, last_cep);
                }, null, GetPointFlags.SetLastPoint);

            if (v == InputResult.Cancel)
            {
                return false;
            }

            // The filter keeps only nodes on the same part, list and index as first, so this can
            // be first itself.
            CutEndPt second = FindCutStartEndPoint(lastPt, snappts, first);
            if (first == null)
                return false;



            EntityPart workpart = first.Part.Data as EntityPart;
            PartPoly workgeom = null;
            if (second.Source == CuttingSource.Contour)
            {
                workgeom = workpart.Part.Part.Geometry[first.ContourIndex];
            }
            else if (second.Source == CuttingSource.OtherObject)
            {
                workgeom = workpart.Part.Part.OtherObjects[first.ContourIndex];
            }
            else
            {
                throw new Exception("Huh? Surprise? Check Code...");
            }


            cuttingSource = second.Source;
            startpar = workgeom.Param(workgeom[first.NodeIndex]);
            double lastparam = workgeom.Param(workgeom[second.NodeIndex]);
            // Open poly: the length is the signed difference of the two node parameters, negative
            // when the end lies before the start. A near-zero length (the same node) is rejected.
            if (!workgeom.Closed)
            {
                cntrindex = first.ContourIndex;
                partnode = first.Part;
                startindex = first.NodeIndex;
                endindex = second.NodeIndex;
                parlen = lastparam - startpar;
                if (Math.Abs(parlen) < .001)
                {
                    return false;
                }
                return true;
            }

            // Closed poly: lastparam is lifted by whole turns so the forward span is not negative.
            // For example, start 0.25 and end 0.1 become end 1.1, giving forward 0.85 and backward
            // 0.15.
            while (lastparam < startpar)
            {
                lastparam += 1.0;
            }

            double aPoly = lastparam - startpar;
            double bPoly = 1 - (lastparam - startpar);
            // A zero span means start and end are the same node, which is treated as a full loop.
            if (Calc.IsZero(aPoly, .000001))
            {
                aPoly = 1.0;
            }
            if (Calc.IsZero(bPoly, .000001))
            {
                bPoly = 1.0;
            }

            Poly2d forepoly = workgeom.SubPoly(startpar, aPoly).ToPoly();
            Poly2d backpoly = workgeom.SubPoly(lastparam, bPoly).ToPoly();

            forepoly.Transform(workpart.Matrix);
            backpoly.Transform(workpart.Matrix);

            // Reversed so both candidates begin at the start node: forepoly runs with the poly's
            // direction and backpoly against it.
            backpoly.Reverse();

            double wholeplen = workgeom.Length;
            Poly2d jig_forepoly = new Poly2d(forepoly);
            Poly2d jig_backpoly = new Poly2d(backpoly);
            //limit the amount that a jig poly to a cut, otherwise we don't pick our leadins right when
            //we have a half cut
            if (jig_forepoly.Length / wholeplen > .5)
            {
                Poly2d jtemp, jtemptwo;
                jig_forepoly.Split(.5, out jtemp, out jtemptwo);
                jig_forepoly = jtemp;
            }
            if (jig_backpoly.Length / wholeplen > ( .5))
            {
                Poly2d jtemp, jtemptwo;
                jig_backpoly.Split(.5, out jtemp, out jtemptwo);
                jig_backpoly = jtemp;
            }

            // During the side pick, whichever candidate is nearer the cursor is highlighted and
            // chosen.
            Point2d itspos;
            if (CoreAPI.GetPoint(out itspos, null, LTF.SpecifySide,
                delegate(XORDrawer tracker)
                {
                    double foredist = jig_forepoly.Distance(tracker.TrackingPoint);
                    double backdist = jig_backpoly.Distance(tracker.TrackingPoint);
                    Painter tpainter = tracker.GetPainter();
                    tpainter.Color = 0xFF0000;
                    tpainter.LineWidth = 3.0;
                    if (foredist < backdist)
                    {
                        tracker.DrawWorldPoly(jig_forepoly);
                    }
                    else
                    {
                        tracker.DrawWorldPoly(jig_backpoly);
                    }
                }, null, GetPointFlags.SetLastPoint) != InputResult.OK)
            {
                return false;
            }

            double distToforepoly = jig_forepoly.Distance(itspos);
            double distTobackpoly = jig_backpoly.Distance(itspos);

            if (distToforepoly < distTobackpoly)
            {
                // Sets parlen as a fraction of the whole poly's length, positive going forward and
                // negative going backward.
                parlen = forepoly.Length / wholeplen;
            }
            else
            {
                parlen = -backpoly.Length / wholeplen;
            }


            cntrindex = first.ContourIndex;
            partnode = first.Part;
            startindex = first.NodeIndex;
            endindex = second.NodeIndex;
            return true;
        }

        /// <summary>
        /// Returns the snap point nearest by squared distance, skipping points on another part,
        /// list or index when a filter is given. The first point that passes is taken whatever its
        /// distance, because index starts null. Returns null on an empty list or when every point
        /// is filtered out.
        /// </summary>
        private CutEndPt FindCutStartEndPoint(Point2d trackpt, List<CutEndPt> pts, CutEndPt filter)
        {
            if (pts.Count == 0)
                return null;

            double d = trackpt.SquaredDistance(pts[0]);
            CutEndPt index = null;

            for (int i = 0; i < pts.Count; i++)
            {
                double ltd = trackpt.SquaredDistance(pts[i]);
                if ((index == null) || (ltd < d))
                {
                    if ((filter != null) && (pts[i].ContourIndex != filter.ContourIndex || pts[i].Part != filter.Part || pts[i].Source != filter.Source))
                    {
                        continue;
                    }
                    d = ltd;
                    index = pts[i];
                }
            }

            return index;
        }

        private void button1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Snap point in world coordinates that remembers its part node, list, poly index and node
        /// index as they were when BuildPointLUT ran.
        /// </summary>
        internal class CutEndPt : Point2d
        {
            public readonly LinkListNode<Entity> Part;
            public readonly int ContourIndex;
            public readonly int NodeIndex;
            public readonly CuttingSource Source;

            public CutEndPt(double x, double y, int cntrindex, int nodeindex, CuttingSource source, LinkListNode<Entity> part)
                : base(x, y)
            {
                this.Part = part;
                this.ContourIndex = cntrindex;
                this.NodeIndex = nodeindex;
                this.Source = source;
            }
        }

        /// <summary>
        /// Walks all entities and, for each part entity, adds every node of its contours and then
        /// of its other objects, moved to world coordinates by the part's matrix.
        /// </summary>
        private List<CutEndPt> BuildPointLUT()
        {
            List<CutEndPt> res = new List<CutEndPt>();

            CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> e)
            {
                if (e.Data is EntityPart)
                {
                    EntityPart part = e.Data as EntityPart;
                    List<PartPoly> con = part.Part.Part.Geometry;
                    List<PartPoly> oon = part.Part.Part.OtherObjects;

                    for (int i = 0; i < con.Count; i++)
                    {
                        PartPoly p = part.Part.Part.Geometry[i];

                        for (int j = 0; j < p.NodeCount; j++)
                        {
                            Point2d pt = new Point2d(p[j]);
                            pt.Transform(part.Matrix);
                            res.Add(new CutEndPt(pt.x, pt.y, i, j, CuttingSource.Contour, e));
                        }
                    }

                    for (int i = 0; i < oon.Count; i++)
                    {
                        PartPoly p = part.Part.Part.OtherObjects[i];

                        for (int j = 0; j < p.NodeCount; j++)
                        {
                            Point2d pt = new Point2d(p[j]);
                            pt.Transform(part.Matrix);
                            res.Add(new CutEndPt(pt.x, pt.y, i, j, CuttingSource.OtherObject, e));
                        }
                    }

                }
            });


            return res;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the dialog controls. The angle box edits in counter-clockwise radians limited to
        /// -1.4…1.4, and OK and Cancel close the dialog with matching results.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Cam2d2.CommandQuickBevel));
            this.label2 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.TiltedPiercing = new System.Windows.Forms.CheckBox();
            this.AngleEdit = new DALVEREX.DORROTRA.UniEdit();
            this.PiercingCombo = new Cam2d2.PiercingCombo();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // TiltedPiercing
            // 
            resources.ApplyResources(this.TiltedPiercing, "TiltedPiercing");
            this.TiltedPiercing.Name = "TiltedPiercing";
            this.TiltedPiercing.UseVisualStyleBackColor = true;
            // 
            // AngleEdit
            // 
            this.AngleEdit.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultAngularUnits;
            this.AngleEdit.EditValue = 45D;
            resources.ApplyResources(this.AngleEdit, "AngleEdit");
            this.AngleEdit.MaxValue = 1.4D;
            this.AngleEdit.MaxValueEnabled = true;
            this.AngleEdit.MinValue = -1.4D;
            this.AngleEdit.MinValueEnabled = true;
            this.AngleEdit.Name = "AngleEdit";
            this.AngleEdit.TextBackColor = System.Drawing.SystemColors.Window;
            this.AngleEdit.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.AngleEdit.Value = 45D;
            this.AngleEdit.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
            // 
            // PiercingCombo
            // 
            resources.ApplyResources(this.PiercingCombo, "PiercingCombo");
            this.PiercingCombo.Name = "PiercingCombo";
            this.PiercingCombo.SelectedPiercingType = PiercingType.Direct;
            // 
            // CommandQuickBevel
            // 
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.Controls.Add(this.TiltedPiercing);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.AngleEdit);
            this.Controls.Add(this.PiercingCombo);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommandQuickBevel";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

    /// <summary>
    /// Makes each part entity in model space whose PartInstance shares a guid point to one shared
    /// instance object.
    /// </summary>
    public class CommandRemapPartInstances : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = "Remap PartInstances";
            unique_id = "FE087A54-B94F-4578-8762-B6E44F3D7E7C";
        }

        public void Execute()
        {
            Drawing drawing = CoreAPI.CurrentDrawing;
            LinkListNode<Entity> cur_entity = drawing.ModelSpace.Data.Entities.First;

            // The first instance found for each guid is kept, and later parts are remapped to it.
            Dictionary<Guid, PartInstance> cachedParts = new Dictionary<Guid, PartInstance>();
            int count = 0;
            for (; cur_entity != null; cur_entity = cur_entity.Next)
            {
                EntityPart part = cur_entity.Data as EntityPart;
                if (part != null)
                {
                    if (part.Part != null)
                    {
                        if (cachedParts.ContainsKey(part.Part.guid) == false)
                        {
                            cachedParts[part.Part.guid] = part.Part;
                        }
                    }
                }
            }


            cur_entity = drawing.ModelSpace.Data.Entities.First;
            for (; cur_entity != null; cur_entity = cur_entity.Next)
            {
                EntityPart part = cur_entity.Data as EntityPart;
                if (part != null)
                {
                    if (part.Part != null)
                    {
                        // The key is always present, because the first pass added every guid found
                        // on a part that has a PartInstance.
                        PartInstance cachedPart = cachedParts[part.Part.guid];

                        if (cachedPart != part.Part)
                        {
                            count++;
                        }
                        part.Part = cachedPart;

                    }
                }
            }

        }
    }
}
