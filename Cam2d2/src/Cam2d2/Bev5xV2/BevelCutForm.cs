/*
 * Runs an interactive, non-modal form that adds bevel cutting operations to one part in the
 * drawing and previews them in the 3D viewport. The constructor finds the drawing node holding the
 * part and swaps in a fresh copy, so every edit acts on a new instance while earlier instances
 * pile up on an undo list. Add and Auto run a pick loop: the user chooses a contour stretch, a
 * PrepCut is built from the form's lead, standoff, speed and loop settings, each edge gets a bevel
 * face, and the cut is stored on the part and drawn. The preview is always rebuilt from the part's
 * operations, and settings are read from user config on Load and written back on closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Labels;
using devDept.Geometry;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using Entity = devDept.Eyeshot.Entities.Entity;
using Point = System.Drawing.Point;

namespace Cam2d2.Bev5xV2;

public class BevelCutForm : NonModalForm, IHelpIDOverride
{
    /// <summary>
    /// The part instance now in the drawing. ReplaceEntity swaps it for a new copy before each
    /// edit, and Undo sets it back to an earlier snapshot.
    /// </summary>
    public EntityPart prt;

    /// <summary>
    /// Material thickness, read on Load. It is the z of the top surface in every preview and the
    /// reference height for sorting chamfers into bevel types.
    /// </summary>
    private double Thickness;

    /// <summary>
    /// Drawing list node that holds the part, found by reference in the constructor. The node stays
    /// the same while its data is swapped between copies and snapshots.
    /// </summary>
    public LinkListNode<DALVEREX.DORROTRA.Entity> ent;

    /// <summary>
    /// Every preview entity added to the viewport for the current cuts. UpdateAll removes and
    /// rebuilds them, and PerformCut dims them while a new contour is picked.
    /// </summary>
    private List<devDept.Eyeshot.Entities.Entity> entities = new List<devDept.Eyeshot.Entities.Entity>();

    /// <summary>
    /// Machine from GetMatMacOrDefault on Load. It gives the head's max tilt shown under By Machine
    /// and feeds the pierce diameter.
    /// </summary>
    private Machine2 mac;

    private Material2 mat;

    /// <summary>
    /// The user's own tilt, kept apart from the Tilt control, which shows the machine value while
    /// By Machine is checked.
    /// </summary>
    private double manualtilt;

    /// <summary>
    /// Set to true only by button15_Click, just before the form closes.
    /// </summary>
    public bool bevdefine;

    /// <summary>
    /// Maps each cut's pick curve, built in Quadify, to that cut. The delete button offers these
    /// keys and removes the cut found here.
    /// </summary>
    private Dictionary<ICurve, PrepCut> dict_ent = new Dictionary<ICurve, PrepCut>();

    /// <summary>
    /// Part extents taken once in the constructor. The diagonal sets the re-sampling step of the
    /// preview path.
    /// </summary>
    private Extents2d bb = new Extents2d();

    /// <summary>
    /// Stack of part snapshots, pushed by ReplaceEntity and popped by Undo.
    /// </summary>
    private List<EntityPart> undo = new List<EntityPart>();

    /// <summary>
    /// True when the view should switch to axonometric once the form is shown.
    /// </summary>
    private bool first;

    /// <summary>
    /// The part's placement matrix in the viewport's transform type. Every preview entity is built
    /// in the part's local frame and moved into drawing coordinates with it.
    /// </summary>
    private Transformation prttrans = new Transformation();

    private IContainer components;

    private System.Windows.Forms.Label label1;

    private System.Windows.Forms.CheckBox Loops;

    private System.Windows.Forms.Label label3;

    private LeadCombo NormalLead;

    private UniEdit LoopMinRadius;

    private UniEdit Standoff;

    private System.Windows.Forms.CheckBox TiltedPiercing;

    private System.Windows.Forms.GroupBox groupBox1;

    private System.Windows.Forms.Button AutoButton;

    private System.Windows.Forms.Button AddBtn;

    private System.Windows.Forms.Button button2;

    private System.Windows.Forms.RadioButton SpeedByThickness;

    private System.Windows.Forms.RadioButton SpeedByEdgeLength;

    private LeadCombo CornerLead;

    private System.Windows.Forms.Button UndoBtn;

    private System.Windows.Forms.RadioButton AllCorners;

    private System.Windows.Forms.RadioButton Specific;

    private System.Windows.Forms.Panel panel2;

    private System.Windows.Forms.CheckBox ByMachine;

    private UniEdit Tilt;

    private UniEdit TurnAngle;

    private System.Windows.Forms.Button button15;

    private System.Windows.Forms.Button button3;

    private System.Windows.Forms.Button button4;

    /// <summary>
    /// Help identifier required by IHelpIDOverride.
    /// </summary>
    public string HelpID => LT.vpj();

    /// <summary>
    /// InitializeComponent must run before ReplaceEntity, because ReplaceEntity sets
    /// UndoBtn.Enabled. The transform is taken from the part passed in, before it is replaced by
    /// its copy.
    /// </summary>
    public BevelCutForm(EntityPart prt, bool first)
    {
        InitializeComponent();
        Translator.TranslateForm(this, true);
        prttrans = BevAPI.Matrix3dToTransformation(new Matrix3d(prt.Matrix));
        this.first = first;
        // The form is placed at the viewport's top-left corner on screen; the designer sets
        // StartPosition to Manual so this position is kept.
        Location = BevAPI.Viewport.PointToScreen(new Point(0, 0));
        this.prt = prt;
        bb = prt.Extents;
        // The whole model space is walked and the node whose data is this very part object is
        // kept. If no node matches, ent stays null.
        CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data, delegate(LinkListNode<DALVEREX.DORROTRA.Entity> node)
        {
            if (node.Data == prt)
            {
                ent = node;
            }
        });
        // The first snapshot keeps the new part instance's guid distinct from the original.
        ReplaceEntity(copyguid: false);
    }

    /// <summary>
    /// Builds a new EntityPart from the node's part with a new PartInstance made from its Part,
    /// passing copyguid through. The node's data must be an EntityPart, or the as cast yields null
    /// and the member access throws.
    /// </summary>
    private EntityPart FullCopyPart(LinkListNode<DALVEREX.DORROTRA.Entity> workpart, bool copyguid = true)
    {
        EntityPart entityPart = workpart.Data as EntityPart;
        return new EntityPart(entityPart)
        {
            Part = new PartInstance(entityPart.Part, copyguid)
        };
    }

    private void ReplaceEntity(bool copyguid = true)
    {
        // The current part goes on the undo stack before being replaced by a fresh copy, so every
        // edit works on a new instance. The stack holds the starting part too, so Undo stays off
        // until it has two entries.
        undo.Add(prt);
        prt = FullCopyPart(ent, copyguid);
        // The drawing node now holds the copy. ent itself is not changed, so later swaps go to the
        // same node.
        CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, ent, prt);
        UndoBtn.Enabled = undo.Count > 1;
    }

    /// <summary>
    /// Static entry point. After the event runs, prt is overwritten through ref with the event's
    /// part and bevdefine with the event's flag.
    /// </summary>
    public static void BevelCut(ref EntityPart prt, out bool bevdefine, bool first)
    {
        CamAPI.GetMatMacOrDefault(out var mat, out var mac);
        BevAPI.SetCommand(LTF.BevelCut);
        EventCutBevel eventCutBevel = new EventCutBevel(LTF.BevelCut, prt, first);
        eventCutBevel.Run();
        bevdefine = eventCutBevel.bevdefine;
        prt = eventCutBevel.prt;
    }

    /// <summary>
    /// Reads the saved settings, each with a default when no value is stored, then sets dependent
    /// enabled states and draws the existing cuts. Radio pairs are set as complements so exactly
    /// one of each pair is checked.
    /// </summary>
    private void BevelCutForm_Load(object sender, EventArgs e)
    {
        CamAPI.GetMatMacOrDefault(out mat, out mac);
        Thickness = mat.Thickness;
        using (UserConfig userConfig = new UserConfig(LT.vpk(), false, false))
        {
            NormalLead.SetLead(userConfig.String(LT.rvj(), LT.dkb()));
            CornerLead.SetLead(userConfig.String(LT.rvk(), LT.dkb()));
            Loops.Checked = userConfig.Bool(LT.rvl(), def: true);
            LoopMinRadius.Value = userConfig.Real(LT.jec(), 4.0);
            TiltedPiercing.Checked = userConfig.Bool(LT.swo(), def: false);
            Standoff.Value = userConfig.Real(LT.goo(), 0.0);
            SpeedByThickness.Checked = userConfig.Bool(LT.gos(), def: true);
            SpeedByEdgeLength.Checked = !SpeedByThickness.Checked;
            AllCorners.Checked = userConfig.Bool(LT.vpl(), def: true);
            Specific.Checked = !AllCorners.Checked;
            manualtilt = userConfig.Real(LT.jei(), 45.0);
            ByMachine.Checked = userConfig.Bool(LT.vpm(), def: true);
            TurnAngle.Value = userConfig.Real(LT.vpn(), 15.0);
        }
        // Setting Checked above raises CheckedChanged only if the value changed, so the enabled
        // states are set here directly to match whatever was loaded.
        groupBox1.Enabled = Loops.Checked;
        panel2.Enabled = Specific.Checked;
        Tilt.Enabled = !ByMachine.Checked;
        // The manual tilt is kept separately, so switching back from By machine brings back the
        // user's value.
        Tilt.Value = (ByMachine.Checked ? mac.HeadMaxTilt : manualtilt);
        UpdateAll();
    }

    /// <summary>
    /// Removes all preview entities and clears the pick map, then replots each PrepCut among the
    /// part's operations in order; operations of other kinds are skipped. The viewport is
    /// invalidated once at the end because every add uses regen false.
    /// </summary>
    private void UpdateAll()
    {
        foreach (Entity entity in entities)
        {
            BevAPI.Viewport.Remove(entity);
        }
        entities.Clear();
        dict_ent.Clear();
        for (int i = 0; i < prt.Part.OperationsCount; i++)
        {
            PrepBase prepBase = prt.Part.OperationsGet(i);
            if (prepBase is PrepCut cut)
            {
                PlotPrep(cut);
            }
        }
        BevAPI.Invalidate();
        // Undo stays off until the stack holds more than the starting part.
        UndoBtn.Enabled = undo.Count > 1;
    }

    /// <summary>
    /// Draws one cut in the part's local frame at the top surface (z = Thickness), then moves it
    /// into drawing coordinates with prttrans. Blue is the pierce line and lead-out, purple is the
    /// lead-in and pierce circle, red is the cut path and yellow is the tool direction.
    /// </summary>
    private void PlotPrep(PrepCut pc)
    {
        // Cutting gives the tool path with a tool direction on each node, plus the lead-in and
        // lead-out polylines through out parameters. The path must have at least one node, since
        // a[0] and its last node are read.
        PartPoly a = pc.Cutting(out var bevstartline, out var bevendline, 1.0, 1.0, true);
        // Points straight down through the plate, from the top surface to the bottom.
        Vector3d v = new Vector3d(0.0, 0.0, 0.0 - Thickness);
        // Pierce point sits on the top surface at the start of the lead-in.
        Point3d pierceTop = new Point3d(bevstartline.Start.X, bevstartline.Start.y, Thickness);
        // With vertical piercing, standoff simply lifts the pierce point in z. With tilted
        // piercing it is moved back along the first tool direction instead.
        if (pc.Lead.VerticalPiercing && pc.Standoff != 0.0)
        {
            pierceTop.z += pc.Standoff;
        }
        else if (!pc.Lead.VerticalPiercing && pc.Standoff != 0.0)
        {
            pierceTop += GetStandoffDelta(a[0].ToolDir, pc.Standoff);
        }
        Point3d pierceBottom = pierceTop + v;
        // A tilted pierce line follows the first tool direction rather than going straight down
        // through the plate.
        if (!pc.Lead.VerticalPiercing)
        {
            pierceBottom = pierceTop + a[0].ToolDir;
        }
        Line linetoentity = new Line(pierceTop.X, pierceTop.Y, pierceTop.Z, pierceBottom.X, pierceBottom.Y, pierceBottom.Z);
        linetoentity.TransformBy(prttrans);
        AddEntity(pc, BevAPI.Viewport.Add((Entity)(object)linetoentity, Color.Blue, regen: false));
        // The cut path's ends get the same standoff offset Quadify applies, so the leads below
        // meet the red path exactly.
        Point3d cutStart = new Point3d(a[0].X, a[0].y, Thickness);
        cutStart += GetStandoffDelta(a[0].ToolDir, pc.Standoff);
        Point3d cutEnd = new Point3d(a[a.NodeCount - 1].X, a[a.NodeCount - 1].y, Thickness);
        cutEnd += GetStandoffDelta(a[a.NodeCount - 1].ToolDir, pc.Standoff);
        if (bevstartline.Length > 0.0)
        {
            // The lead-in is shifted so that its end meets the offset start of the cut path.
            bevstartline.Translate(cutStart.x - bevstartline.End.x, cutStart.y - bevstartline.End.y);
            CompositeCurve leadin = BevAPI.Poly2dToCurve(bevstartline, cutStart.z);
            leadin.LineWeight = 2f;
            leadin.LineWeightMethod = colorMethodType.byLayer;
            leadin.TransformBy(prttrans);
            AddEntity(pc, BevAPI.Viewport.Add((Entity)(object)leadin, Color.Purple, regen: false));
            // The pierce circle is drawn only together with a lead-in, and only when the machine
            // and material give a positive pierce size for this lead's piercing setting.
            double pierceDiameter = CamAPI.DeterminePierceDiameter(mac, mat, pc.Lead.Piercing);
            if (pierceDiameter > 0.0)
            {
                Circle2d circle2d = new Circle2d(bevstartline.Start, pierceDiameter);
                CompositeCurve pierceCircle = BevAPI.Poly2dToCurve(circle2d.ToPoly(), cutStart.z);
                pierceCircle.LineWeight = 2f;
                pierceCircle.LineWeightMethod = colorMethodType.byLayer;
                pierceCircle.TransformBy(prttrans);
                AddEntity(pc, BevAPI.Viewport.Add((Entity)(object)pierceCircle, Color.Purple, regen: false));
            }
        }
        if (bevendline.Length > 0.0)
        {
            // The lead-out is shifted so that its start meets the offset end of the cut path.
            bevendline.Translate(cutEnd.x - bevendline.Start.x, cutEnd.y - bevendline.Start.y);
            CompositeCurve leadout = BevAPI.Poly2dToCurve(bevendline, cutEnd.z);
            leadout.LineWeight = 2f;
            leadout.LineWeightMethod = colorMethodType.byLayer;
            leadout.TransformBy(prttrans);
            AddEntity(pc, BevAPI.Viewport.Add((Entity)(object)leadout, Color.Blue, regen: false));
        }
        // Draws the red path with its tool directions and registers the pick curve for this cut.
        Quadify(a, pc.Standoff, pc);
    }

    /// <summary>
    /// Records the viewport entity in entities so that UpdateAll can remove it and PerformCut can
    /// dim it.
    /// </summary>
    private void AddEntity(PrepCut pc, devDept.Eyeshot.Entities.Entity entity)
    {
        entities.Add(entity);
    }

    /// <summary>
    /// Loop nodes are expanded into their own points, with each tool direction taken from the
    /// geometry tag. The path is then re-sampled at 1/200 of the part diagonal, so a 400 mm
    /// diagonal gives 2 mm steps.
    /// </summary>
    private void Quadify(PartPoly bpl, double standoff, PrepCut pc)
    {
        PartPoly partPoly = new PartPoly();
        for (int i = 0; i < bpl.NodeCount; i++)
        {
            // A node carrying a loopPoly is replaced by all of that loop's points. Each loop
            // point's Tag must hold a Vector3d tool direction.
            if (bpl[i].loopPoly != null)
            {
                for (int j = 0; j < bpl[i].loopPoly.NodeCount; j++)
                {
                    PartPoint item = new PartPoint(bpl[i].loopPoly[j])
                    {
                        ToolDir = (Vector3d)bpl[i].loopPoly[j].Tag
                    };
                    partPoly.Add(item);
                }
            }
            else
            {
                partPoly.Add(bpl[i]);
            }
        }
        // From here on the path has evenly spaced nodes, so each red arc and pair of yellow lines
        // covers one short step.
        partPoly = partPoly.Measure(bb.Diagonal / 200.0);
        List<ICurve> list = new List<ICurve>();
        for (int k = 0; k < partPoly.EdgeCount; k++)
        {
            Vector3d startDir = new Vector3d(partPoly[k].ToolDir);
            Vector3d endDir = new Vector3d(partPoly[k + 1].ToolDir);
            Arc2d arc2d = partPoly.Arc(k);
            // The arc's mid tool direction is halfway between its end directions, so the 3D arc
            // follows the tilted standoff.
            Vector3d midDir = arc2d.InterpolateVectors(startDir, endDir, 0.5, false, true);
            Point3d startPoint = new Point3d(arc2d.Start.x, arc2d.Start.y, Thickness) + GetStandoffDelta(startDir, standoff);
            Point3d midPoint = new Point3d(arc2d.MidPoint.x, arc2d.MidPoint.y, Thickness) + GetStandoffDelta(midDir, standoff);
            Point3d endPoint = new Point3d(arc2d.End.x, arc2d.End.y, Thickness) + GetStandoffDelta(endDir, standoff);
            // Yellow lines start at the offset points and run along the tool direction
            // unnormalized, so their length equals that vector's length.
            Point3d startTip = startPoint + startDir;
            Point3d endTip = endPoint + endDir;
            // Each step's 3D arc passes through the offset start, middle and end points and is
            // also collected for the pick curve.
            Entity arcEntity = BevAPI.Arc3dToEntity(new Arc3d(startPoint, midPoint, endPoint));
            list.Add(arcEntity as ICurve);
            arcEntity.LineWeight = 4f;
            arcEntity.LineWeightMethod = colorMethodType.byLayer;
            arcEntity.TransformBy(prttrans);
            AddEntity(pc, BevAPI.Viewport.Add(arcEntity, Color.Red, regen: false));
            Line startLine = new Line(startPoint.x, startPoint.y, startPoint.z, startTip.x, startTip.y, startTip.z);
            Line endLine = new Line(endPoint.x, endPoint.y, endPoint.z, endTip.x, endTip.y, endTip.z);
            startLine.LineWeightMethod = endLine.LineWeightMethod = colorMethodType.byLayer;
            startLine.LineWeight = endLine.LineWeight = 1f;
            startLine.TransformBy(prttrans);
            endLine.TransformBy(prttrans);
            AddEntity(pc, BevAPI.Viewport.Add(startLine, Color.Yellow, regen: false));
            AddEntity(pc, BevAPI.Viewport.Add(endLine, Color.Yellow, regen: false));
        }
        CompositeCurve compositeCurve = new CompositeCurve(list);
        // The composite curve is the key used when picking a cut to delete. UpdateAll rebuilds
        // this map, so the keys are valid only until the next redraw.
        dict_ent[compositeCurve] = pc;
    }

    /// <summary>
    /// Offsets a point by Standoff against the tool direction. With no usable direction it falls
    /// back to plain +z. Example: tool direction (0,0,-2) with standoff 3 gives (0,0,3).
    /// </summary>
    private Vector3d GetStandoffDelta(Vector3d tooldir, double Standoff)
        => tooldir != null && tooldir.TryGetNormalized(out var result) ? result * (0.0 - Standoff) : new Vector3d(0.0, 0.0, Standoff);

    /// <summary>
    /// The form hides while the user picks in the viewport and reappears when PerformCut returns.
    /// Manual mode passes auto false, which turns on both SubContour flags.
    /// </summary>
    private void AddBtn_Click(object sender, EventArgs e)
    {
        groupBox1.Focus();
        Visible = false;
        PerformCut(auto: false);
        Visible = true;
    }

    /// <summary>
    /// Builds cuts one by one from user picks until the loop ends. Each pass dims the current
    /// preview, overlays the part contours, lets the user pick a stretch, works out its params,
    /// direction, leads and bevel faces, and then adds and plots the new cut.
    /// </summary>
    private void PerformCut(bool auto)
    {
        // Each pass snapshots the part first, so undo can step back one added cut at a time. The
        // loop ends on Accept, on no selection, on any exception, or when a cut is refused.
        while (true)
        {
            // Snapshot before every pick, so Undo can remove one added cut at a time.
            ReplaceEntity();
            List<devDept.Eyeshot.Entities.Entity> list = new List<devDept.Eyeshot.Entities.Entity>();
            BevAPI.MainForm.Focus();
            BevAPI.Viewport.Focus();
            // Capture sends mouse input to the viewport while the form is hidden.
            BevAPI.Viewport.Capture = true;
            try
            {
                // Existing preview entities are hidden and shown as thin grey clones while a new
                // contour is picked. The finally block clears the clones and restores visibility
                // on every exit path.
                foreach (devDept.Eyeshot.Entities.Entity entity in entities)
                {
                    entity.Visible = false;
                    devDept.Eyeshot.Entities.Entity clone = (devDept.Eyeshot.Entities.Entity)entity.Clone();
                    clone.LineWeight = 1f;
                    clone.Color = (BevAPI.IsDarkBackground ? Color.LightGray : Color.Gray);
                    clone.Visible = true;
                    BevAPI.Viewport.TempEntities.Add(clone);
                    clone.Regen(0.1);
                }
                BevAPI.Invalidate();
                List<ICurve> curves = new List<ICurve>();
                // Every contour of the part is drawn as a thick blue overlay on the top surface.
                // list and curves are filled in the same order as Geometry, which the index lookup
                // below relies on.
                foreach (PartPoly geometry in prt.Part.Part.Geometry)
                {
                    CompositeCurve compositeCurve = BevAPI.Poly2dToCurve(geometry.ToPoly(), Thickness);
                    compositeCurve.LineWeight = 3f;
                    compositeCurve.LineWeightMethod = colorMethodType.byLayer;
                    compositeCurve.TransformBy(prttrans);
                    list.Add(BevAPI.Viewport.Add((Entity)(object)compositeCurve, Color.Blue, regen: false));
                    curves.Add((ICurve)(object)compositeCurve);
                }
                // Faces already cut by existing operations are shown in a distinct colour while
                // picking.
                ShowCutFaces(prt, setcolor: true);
                BevAPI.Invalidate();
                // Accept is the option that ends the loop without picking.
                List<EventOption> options = new List<EventOption> { Event3d5x.Accept };
                // This cast throws if the part has no geometry, and the catch then ends the loop.
                CompositeCurve picked = (CompositeCurve)curves[0];
                picked = (CompositeCurve)(object)BevAPI.GetICurve(LTF.SelectCurve, curves, null, out var eo, null, options, 3f);
                // Every contour overlay except the picked one is removed. The picked one is
                // removed further down, once the sub-contour has been read from it.
                foreach (devDept.Eyeshot.Entities.Entity item in list)
                {
                    if ((object)item != picked)
                    {
                        BevAPI.Viewport.Remove(item);
                    }
                }
                BevAPI.Invalidate();
                if ((object)picked == null || (object)eo == Event3d5x.Accept)
                {
                    break;
                }
                // SubContour gives the stretch chosen on the picked contour and whether it runs
                // clockwise.
                EntityContour entityContour = new EntityContour(picked);
                EntityContour contourelem = entityContour.SubContour(out var clockwise, !auto, !auto);
                BevAPI.Viewport.Remove(picked);
                // The picked curve's position in curves is its geometry index, because both lists
                // were filled in the same order.
                int cidx = curves.IndexOf(picked);
                PartPoly partPoly = new PartPoly(prt.Part.Part.Geometry[cidx], true);
                // Geometry is moved into drawing coordinates so the picked points, which come from
                // the transformed curve, match its params.
                partPoly.Transform(prt.Matrix);
                Point2d point2d = new Point2d(contourelem.StartPoint.X, contourelem.StartPoint.Y);
                Point2d end = new Point2d(contourelem.EndPoint.X, contourelem.EndPoint.Y);
                // Params run from 0 to 1 around the closed contour, as the wrap by 1.0 below
                // assumes.
                double startParam = partPoly.Param(point2d);
                double endParam = partPoly.Param(end);
                bool fullLoop = false;
                // Equal start and end params mean the whole closed contour was picked. The end is
                // pushed one full turn on so the span covers the full loop, and the flag records
                // this for the overcut rule below.
                if (Calc.Equals(startParam, endParam))
                {
                    fullLoop = true;
                    endParam += 1.0;
                }
                double span;
                if (clockwise)
                {
                    // Clockwise span runs forward from start to end, wrapping past 1. Example:
                    // start 0.8, end 0.2 gives 0.2 + 1 - 0.8 = 0.4.
                    span = ((!(endParam >= startParam)) ? (endParam + 1.0 - startParam) : (endParam - startParam));
                }
                else
                {
                    // Counter-clockwise span runs backward and is stored as a negative length.
                    // Example: start 0.2, end 0.8 gives 0.2 + 1 - 0.8 = 0.4, stored as -0.4.
                    span = ((!(endParam >= startParam)) ? (startParam - endParam) : (startParam + 1.0 - endParam));
                    // A zero span can only come from a full-loop pick here, so it is widened to
                    // one full backward turn.
                    if (span <= 0.0)
                    {
                        span = 1.0;
                    }
                    span = 0.0 - span;
                }
                // Starts from the normal lead. The corner checks below may switch it to the corner
                // lead or copy the corner lead-out values into it.
                Lead lead = NormalLead.SelectedLead;
                Poly2d poly2d = partPoly.ToPoly();
                // A corner counts as outer only if its turn exceeds pi/60 (3 degrees), so
                // near-straight joints keep the normal lead.
                bool startAtCorner = poly2d.IsOuterCornerAtParam(startParam, Math.PI / 60.0);
                // The end is tested at start plus signed span, which can fall below 0 or above 1
                // once it wraps.
                bool endAtCorner = poly2d.IsOuterCornerAtParam(startParam + span, Math.PI / 60.0);
                // Both ends at corners use the corner lead whole. Only the start at a corner takes
                // the corner lead-in with the normal lead-out. Only the end at a corner takes the
                // corner lead-out on the normal lead.
                if (startAtCorner && endAtCorner)
                {
                    lead = CornerLead.SelectedLead;
                }
                else if (startAtCorner)
                {
                    lead = CornerLead.SelectedLead;
                    lead.OutAngle = NormalLead.SelectedLead.OutAngle;
                    lead.OutRadius = NormalLead.SelectedLead.OutRadius;
                    lead.OutLength = NormalLead.SelectedLead.OutLength;
                }
                else if (endAtCorner)
                {
                    lead.OutAngle = CornerLead.SelectedLead.OutAngle;
                    lead.OutRadius = CornerLead.SelectedLead.OutRadius;
                    lead.OutLength = CornerLead.SelectedLead.OutLength;
                }
                lead.VerticalPiercing = !TiltedPiercing.Checked;
                // Overcut is kept only for a full-loop cut that does not end at an outer corner.
                // Every partial stretch gets zero overcut.
                if (!fullLoop || endAtCorner)
                {
                    lead.Overcut = 0.0;
                }
                // Tool side follows the pick direction, so the kerf stays on the same material
                // side whichever way the contour was run.
                Compensation resideRight = ((!clockwise) ? Compensation.ToolOnRight : Compensation.ToolOnLeft);
                // The cut stores the contour index, the start param and the signed span; the sign
                // carries the run direction that later code reads through ParametricLength.
                PrepCut prepCut = new PrepCut(prt.Part.Part, CuttingSource.Contour, cidx, startParam, span, lead, resideRight, LT.rvn());
                prepCut.SpeedByThickness = SpeedByThickness.Checked;
                prepCut.Standoff = Standoff.Value;
                prepCut.bevel = BevelMode.NormalBevel;
                prepCut.ForceLoops = Loops.Checked;
                prepCut.LoopMinRadius = LoopMinRadius.Value;
                // Corner loop options go on the cut. Tilt always takes the stored manual value,
                // and TiltByMachine carries the checkbox choice.
                BevelLoopSettings bevelLoopSettings = new BevelLoopSettings();
                bevelLoopSettings.Off = !Loops.Checked;
                bevelLoopSettings.All = AllCorners.Checked;
                bevelLoopSettings.LoopRadius = LoopMinRadius.Value;
                bevelLoopSettings.TiltByMachine = ByMachine.Checked;
                bevelLoopSettings.Tilt = manualtilt;
                bevelLoopSettings.TurnAngle = TurnAngle.Value;
                prepCut.BevelLoops = bevelLoopSettings;
                // Order 2 puts Bottom first. A false result means a two-sided bevel (K, Y or X) is
                // on the stretch, so the user must choose faces in ModifyBevNums.
                bool singleSided = CreateBevNum(prt, prepCut, 2, out var notpossible);
                // CreateBevNum has already shown its message; the loop ends and this cut is not
                // added.
                if (notpossible)
                {
                    break;
                }
                if (!singleSided)
                {
                    // The user decides which face each ambiguous edge is cut on, and the choices
                    // are written back into bevelinfo.
                    ModifyBevNums(prt, prepCut, cidx);
                }
                // A stretch that starts directional must stay directional with one angle and
                // direction throughout. Otherwise it is refused and not added.
                if (prepCut.bevelinfo.Count > 0 && prepCut.bevelinfo[0].Second == BevelEnum.Directional)
                {
                    prepCut.bevel = BevelMode.Directional;
                    if (!CheckValid(prepCut))
                    {
                        MessageBox.Show(DALVEREX.DORROTRA.LTF.NotAllowed + LT.gpa());
                        break;
                    }
                }
                // The cut is stored and plotted at once. continue still runs the finally block, so
                // the preview is restored and then dimmed again on the next pass.
                prt.Part.OperationsAdd(prepCut);
                PlotPrep(prepCut);
                continue;
            }
            catch (Exception)
            {
                // Any exception from picking or building the cut ends the loop without a message.
                break;
            }
            finally
            {
                BevAPI.Viewport.TempEntities.Clear();
                foreach (devDept.Eyeshot.Entities.Entity hidden in entities)
                {
                    hidden.Visible = true;
                }
                // All bevel surfaces go back to the default colour.
                ShowCutFaces(prt, setcolor: false);
                BevAPI.Invalidate();
            }
        }
    }

    /// <summary>
    /// Scans the cut's stretch, with its span clamped to one full turn. Every directional edge
    /// after the first must match the last directional chamfer's angle and direction.
    /// Non-directional edges are skipped.
    /// </summary>
    private bool CheckValid(PrepCut pc)
    {
        PartPoly partPoly = pc.GetPoly();
        double length = pc.ParametricLength;
        if (length > 1.0)
        {
            length = 1.0;
        }
        else if (length < -1.0)
        {
            length = -1.0;
        }
        PartPoly stretch = partPoly.SubPoly(pc.Start, length);
        // The first edge's chamfer is only the reference; the scan starts at edge 1. The stretch
        // must have at least one node.
        ChamferInfo other = stretch[0].Chamfer;
        for (int i = 1; i < stretch.EdgeCount; i++)
        {
            ChamferInfo chamfer = stretch[i].Chamfer;
            if (chamfer.Directional)
            {
                if (!other.Directional || !Calc.Equals(chamfer.DirectionalAngle, other.DirectionalAngle) || !Calc.Equals(chamfer.DirectionalDir, other.DirectionalDir))
                {
                    return false;
                }
                other = chamfer;
            }
        }
        return true;
    }

    /// <summary>
    /// Lets the user choose the face for each edge of a cut whose stretch holds two-sided bevels.
    /// The stretch is drawn red, the bevel surfaces on it are gathered and coloured, and a
    /// selection loop runs until Accept. Picking an option reruns CreateBevNum with that preference
    /// order and rebuilds the surface set. Picking a surface makes it the only selected one on its
    /// edge. The selections are written into bevelinfo and the red overlay is removed.
    /// </summary>
    private void ModifyBevNums(EntityPart prt, PrepCut pcut, int cidx)
    {
        PartPoly partPoly = pcut.GetPoly();
        // Cleaned full contour. The selected surfaces' ArcIndex values are looked up in it during
        // the write-back.
        Poly2d poly2d = pcut.GetPoly().ToPoly();
        poly2d.Clean();
        // The span is clamped to one full turn either way, as in CreateBevNum and CheckValid.
        double length = pcut.ParametricLength;
        if (length > 1.0)
        {
            length = 1.0;
        }
        else if (length < -1.0)
        {
            length = -1.0;
        }
        PartPoly stretch = partPoly.SubPoly(pcut.Start, length);
        stretch.Clean();
        CompositeCurve compositeCurve = BevAPI.Poly2dToCurve(stretch.ToPoly(), Thickness);
        compositeCurve.LineWeight = 4f;
        compositeCurve.LineWeightMethod = colorMethodType.byLayer;
        compositeCurve.TransformBy(prttrans);
        devDept.Eyeshot.Entities.Entity item = BevAPI.Viewport.Add((Entity)(object)compositeCurve, Color.Red, regen: false);
        List<BevelSurface> surfaces = new List<BevelSurface>();
        Dictionary<BevelSurface, bool> selected = new Dictionary<BevelSurface, bool>();
        Dictionary<int, int> arcidxtobev = new Dictionary<int, int>();
        Dictionary<BevelSurface, Color> colors = new Dictionary<BevelSurface, Color>();
        CalcSurfaces(prt, pcut, cidx, stretch, surfaces, selected, arcidxtobev, colors);
        BevAPI.Invalidate();
        // An exception inside the loop ends it silently, and the write-back below still runs with
        // whatever is selected.
        try
        {
            // Six options, each mapped one to one to a preference order 0 to 5 in the branch
            // below.
            List<EventOption> options = BevAPI.ConvertToList(new EventOption(LT.vpo(), LT.vpp(), null, true, true, false, null, true), new EventOption(LT.vpq(), LT.vpr(), null, true, true, false, null, true), new EventOption(LT.vps(), LT.vpt(), null, true, true, false, null, true), new EventOption(LT.vpu(), LT.vpv(), null, true, true, false, null, true), new EventOption(LT.vpw(), LT.vpx(), null, true, true, false, null, true), new EventOption(LT.vpy(), LT.vpz(), null, true, true, false, null, true));
            while (true)
            {
                // A new selector runs on every pass over the current surface list.
                SelectBevelSurfaces2 selectBevelSurfaces = new SelectBevelSurfaces2(DALVEREX.DORROTRA.LTF.Select, surfaces, true, options);
                selectBevelSurfaces.Run();
                if (selectBevelSurfaces.SelectedOption == Event3d5x.Accept)
                {
                    break;
                }
                if (selectBevelSurfaces.SelectedOption != null)
                {
                    if (selectBevelSurfaces.SelectedOption.id == LT.vpy())
                    {
                        CreateBevNum(prt, pcut, 0, out _);
                    }
                    else if (selectBevelSurfaces.SelectedOption.id == LT.vpw())
                    {
                        CreateBevNum(prt, pcut, 1, out _);
                    }
                    else if (selectBevelSurfaces.SelectedOption.id == LT.vpo())
                    {
                        CreateBevNum(prt, pcut, 2, out _);
                    }
                    else if (selectBevelSurfaces.SelectedOption.id == LT.vpq())
                    {
                        CreateBevNum(prt, pcut, 3, out _);
                    }
                    else if (selectBevelSurfaces.SelectedOption.id == LT.vpu())
                    {
                        CreateBevNum(prt, pcut, 4, out _);
                    }
                    else if (selectBevelSurfaces.SelectedOption.id == LT.vps())
                    {
                        CreateBevNum(prt, pcut, 5, out _);
                    }
                    // After a reorder the surfaces, their selection and their colours are rebuilt
                    // from the new bevelinfo.
                    CalcSurfaces(prt, pcut, cidx, stretch, surfaces, selected, arcidxtobev, colors);
                }
                if (selectBevelSurfaces.SelectedSurfaces != null && selectBevelSurfaces.SelectedSurfaces.Count > 0)
                {
                    BevelSurface key = selectBevelSurfaces.SelectedSurfaces[0];
                    selected[key] = true;
                    // Only one face can be chosen for each edge, so other surfaces on the same
                    // edge are deselected.
                    foreach (BevelSurface other in surfaces)
                    {
                        if (other != key && other.PolyIndex == key.PolyIndex && other.ArcIndex == key.ArcIndex)
                        {
                            selected[other] = false;
                        }
                    }
                }
                // Every surface first gets its baseline colour, then the selected ones are
                // coloured red.
                foreach (KeyValuePair<BevelSurface, Color> surfaceColor in colors)
                {
                    surfaceColor.Key.Color = surfaceColor.Value;
                }
                foreach (KeyValuePair<BevelSurface, bool> selection in selected)
                {
                    selection.Key.Color = (selection.Value ? Color.Red : colors[selection.Key]);
                }
                BevAPI.Invalidate();
            }
        }
        catch
        {
        }
        // Each bevelinfo segment is tested at the midpoint of its param range, and the last one
        // runs to 1. The face comes from the selected surface whose edge lies within 0.001 of that
        // point.
        if (selected.Count > 0)
        {
            for (int i = 0; i < pcut.bevelinfo.Count; i++)
            {
                double first = pcut.bevelinfo[i].First;
                double next = 1.0;
                if (i < pcut.bevelinfo.Count - 1)
                {
                    next = pcut.bevelinfo[i + 1].First;
                }
                double u = (first + next) / 2.0;
                Point2d point2d = stretch.Eval(u);
                foreach (KeyValuePair<BevelSurface, bool> entry in selected)
                {
                    if (entry.Value && poly2d.Arc(entry.Key.ArcIndex).Distance(point2d) < 0.001)
                    {
                        // The first selected surface found on that point wins. If none lies there,
                        // the entry keeps the face CreateBevNum gave it.
                        pcut.bevelinfo[i].Second = entry.Key.Bev;
                        break;
                    }
                }
            }
        }
        // The red stretch overlay is removed on every path out of the method.
        BevAPI.Viewport.Remove(item);
    }

    /// <summary>
    /// With setcolor, each bevel surface on a real part edge is coloured MediumPurple when any
    /// existing cut already covers its face there, and the default colour otherwise; filler
    /// surfaces and surfaces without indices get the default. Without setcolor every bevel surface
    /// gets the default colour. Surfaces are read from the viewport entities.
    /// </summary>
    private void ShowCutFaces(EntityPart prt, bool setcolor)
    {
        foreach (devDept.Eyeshot.Entities.Entity entity in BevAPI.Viewport.Entities)
        {
            if (entity is BevelSurface bevelSurface)
            {
                if (setcolor)
                {
                    bevelSurface.Color = BevAPI.MainForm.GetSurfaceColor();
                    if (bevelSurface.PolyIndex >= 0 && bevelSurface.ArcIndex >= 0 && !bevelSurface.FillerSurface)
                    {
                        PartPoly orig = prt.Part.Part.Geometry[bevelSurface.PolyIndex];
                        Arc2d a = orig.Arc(bevelSurface.ArcIndex);
                        // pc is null, so every cut on the part counts, whatever its contour.
                        if (GetCuttingInfo(orig, a, prt, null).HasFlag(bevelSurface.Bev))
                        {
                            bevelSurface.Color = Color.MediumPurple;
                        }
                        else
                        {
                            bevelSurface.Color = BevAPI.MainForm.GetSurfaceColor();
                        }
                    }
                }
                else
                {
                    bevelSurface.Color = BevAPI.MainForm.GetSurfaceColor();
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the four collections from the viewport's bevel surfaces. Each surface is first
    /// reset to the default colour. Those on contour cidx get a baseline colour, MediumPurple when
    /// another cut on that contour has cut the face. Those whose edge lies on the stretch are
    /// offered for selection, and the one matching this cut's current face for that edge is
    /// coloured red and marked selected.
    /// </summary>
    private void CalcSurfaces(EntityPart prt, PrepCut pcut, int cidx, PartPoly ppoly, List<BevelSurface> Surfaces, Dictionary<BevelSurface, bool> selected, Dictionary<int, int> arcidxtobev, Dictionary<BevelSurface, Color> colors)
    {
        Surfaces.Clear();
        selected.Clear();
        arcidxtobev.Clear();
        colors.Clear();
        foreach (devDept.Eyeshot.Entities.Entity entity in BevAPI.Viewport.Entities)
        {
            if (!(entity is BevelSurface bevelSurface))
            {
                continue;
            }
            bevelSurface.Color = BevAPI.MainForm.GetSurfaceColor();
            // Filler surfaces and surfaces on other contours are left at the default colour and
            // are not offered.
            if (bevelSurface.FillerSurface || bevelSurface.PolyIndex != cidx)
            {
                continue;
            }
            PartPoly partPoly = prt.Part.Part.Geometry[cidx];
            Arc2d a = partPoly.Arc(bevelSurface.ArcIndex);
            // Passing pcut counts only the other cuts on this contour, so the cut being edited
            // does not mark its own faces as already cut.
            if (GetCuttingInfo(partPoly, a, prt, pcut).HasFlag(bevelSurface.Bev))
            {
                bevelSurface.Color = Color.MediumPurple;
            }
            else
            {
                bevelSurface.Color = BevAPI.MainForm.GetSurfaceColor();
            }
            colors[bevelSurface] = bevelSurface.Color;
            if (InRange(ppoly, a))
            {
                BevelEnum second = FindEnum(pcut, a, out var outidx);
                // Records which of this cut's edges the surface's arc matched.
                arcidxtobev[bevelSurface.ArcIndex] = outidx;
                if (bevelSurface.Bev == second)
                {
                    bevelSurface.Color = Color.Red;
                    selected[bevelSurface] = true;
                }
                Surfaces.Add(bevelSurface);
            }
        }
    }

    /// <summary>
    /// Fills bevelinfo with one entry per edge. Each entry is the edge's start as a fraction of the
    /// stretch length, paired with its chosen face. Example: edges of 30 and 70 give 0.0 and 0.3.
    /// Returns false when any edge is two-sided. Once a directional edge is met, a later
    /// non-directional edge aborts with notpossible set.
    /// </summary>
    private bool CreateBevNum(EntityPart part, PrepCut pc, int order, out bool notpossible)
    {
        notpossible = false;
        PartPoly partPoly = pc.GetPoly();
        double length = pc.ParametricLength;
        if (length > 1.0)
        {
            length = 1.0;
        }
        else if (length < -1.0)
        {
            length = -1.0;
        }
        PartPoly stretch = partPoly.SubPoly(pc.Start, length);
        stretch.Clean();
        // Old entries are dropped, so a rerun from ModifyBevNums replaces every choice at once.
        pc.bevelinfo.Clear();
        BevelEnum previous = BevelEnum.None;
        bool result = true;
        double distance = 0.0;
        double totalLength = stretch.Length;
        bool directional = false;
        for (int i = 0; i < stretch.EdgeCount; i++)
        {
            Arc2d cut = stretch.Arc(i);
            // Faces other cuts on this contour already cut at this edge steer the choice of face
            // for two-sided bevels.
            BevelEnum cuttingInfo = GetCuttingInfo(partPoly, cut, part, pc);
            BevelType bevelType = GetBevelType(stretch[i].Chamfer, Thickness);
            if (bevelType == BevelType.Directional)
            {
                directional = true;
            }
            // The directional flag stays on once set, so any later non-directional edge is
            // refused.
            if (directional && bevelType != BevelType.Directional)
            {
                MessageBox.Show(LT.vqa());
                notpossible = true;
                return false;
            }
            if (bevelType == BevelType.K || bevelType == BevelType.YAS || bevelType == BevelType.YDS || bevelType == BevelType.X)
            {
                result = false;
            }
            // Each edge's chamfer is classified against the material thickness, then mapped to a
            // face with the given preference order.
            BevelEnum current = CalcBevEnum(bevelType, cuttingInfo, order, previous);
            double u = distance / totalLength;
            distance += cut.Length;
            pc.bevelinfo.Add(new Pair<double, BevelEnum>(u, current));
            previous = current;
        }
        return result;
    }

    /// <summary>
    /// Fixed bevel types map straight to one face. Two-sided types take the first face in the
    /// preference order that other cuts have not yet cut. When every face is already cut, a
    /// fallback is used that never returns a face the type lacks: X never gives Straight, YAS never
    /// gives Top, YDS never gives Bottom.
    /// </summary>
    private BevelEnum CalcBevEnum(BevelType type, BevelEnum cut, int order, BevelEnum old)
    {
        BevelEnum result = BevelEnum.None;
        List<BevelEnum> list = OrderList(order);
        switch (type)
        {
        case BevelType.Directional:
            return BevelEnum.Directional;
        case BevelType.Straight:
            return BevelEnum.Straight;
        case BevelType.VAS:
            return BevelEnum.Bottom;
        case BevelType.VDS:
            return BevelEnum.Top;
        // X is cut from Top or Bottom. Example: order 2 is Bottom, Straight, Top; with Bottom
        // already cut, Bottom is skipped, Straight is no candidate, and Top is returned.
        case BevelType.X:
        {
            foreach (BevelEnum item in list)
            {
                if (item == BevelEnum.Top && !cut.HasFlag(BevelEnum.Top))
                {
                    return item;
                }
                if (item == BevelEnum.Bottom && !cut.HasFlag(BevelEnum.Bottom))
                {
                    return item;
                }
            }
            if (list[0] == BevelEnum.Straight)
            {
                return BevelEnum.Top;
            }
            return list[0];
        }
        // K may use any of the three faces. Example: order 4 is Straight, Top, Bottom; with
        // Straight cut and Top free, Top is returned.
        case BevelType.K:
        {
            foreach (BevelEnum item2 in list)
            {
                if (item2 == BevelEnum.Top && !cut.HasFlag(BevelEnum.Top))
                {
                    return item2;
                }
                if (item2 == BevelEnum.Bottom && !cut.HasFlag(BevelEnum.Bottom))
                {
                    return item2;
                }
                if (item2 == BevelEnum.Straight && !cut.HasFlag(BevelEnum.Straight))
                {
                    return item2;
                }
            }
            // When all three faces are already cut, the first preference is returned.
            return list[0];
        }
        // YAS is cut from Straight or Bottom.
        case BevelType.YAS:
        {
            foreach (BevelEnum item3 in list)
            {
                if (item3 == BevelEnum.Straight && !cut.HasFlag(BevelEnum.Straight))
                {
                    return item3;
                }
                if (item3 == BevelEnum.Bottom && !cut.HasFlag(BevelEnum.Bottom))
                {
                    return item3;
                }
            }
            if (list[0] == BevelEnum.Top)
            {
                return BevelEnum.Straight;
            }
            return list[0];
        }
        // YDS is cut from Straight or Top.
        case BevelType.YDS:
        {
            foreach (BevelEnum item4 in list)
            {
                if (item4 == BevelEnum.Straight && !cut.HasFlag(BevelEnum.Straight))
                {
                    return item4;
                }
                if (item4 == BevelEnum.Top && !cut.HasFlag(BevelEnum.Top))
                {
                    return item4;
                }
            }
            if (list[0] == BevelEnum.Bottom)
            {
                return BevelEnum.Straight;
            }
            return list[0];
        }
        // Any other bevel type gives None.
        default:
            return result;
        }
    }

    /// <summary>
    /// Six preference orders of Top, Straight and Bottom, indexed 0 to 5. Any other index gives an
    /// empty list, and the two-sided cases would then throw on list[0].
    /// </summary>
    private static List<BevelEnum> OrderList(int order)
    {
        List<BevelEnum> list = new List<BevelEnum>();
        switch (order)
        {
        case 0:
            list.Add(BevelEnum.Top);
            list.Add(BevelEnum.Straight);
            list.Add(BevelEnum.Bottom);
            break;
        case 1:
            list.Add(BevelEnum.Top);
            list.Add(BevelEnum.Bottom);
            list.Add(BevelEnum.Straight);
            break;
        case 2:
            list.Add(BevelEnum.Bottom);
            list.Add(BevelEnum.Straight);
            list.Add(BevelEnum.Top);
            break;
        case 3:
            list.Add(BevelEnum.Bottom);
            list.Add(BevelEnum.Top);
            list.Add(BevelEnum.Straight);
            break;
        case 4:
            list.Add(BevelEnum.Straight);
            list.Add(BevelEnum.Top);
            list.Add(BevelEnum.Bottom);
            break;
        case 5:
            list.Add(BevelEnum.Straight);
            list.Add(BevelEnum.Bottom);
            list.Add(BevelEnum.Top);
            break;
        }
        return list;
    }

    /// <summary>
    /// Checks run in a fixed order. Directional comes first. No heights means Straight. Both sides
    /// angled give X if the heights reach the thickness, otherwise K. A full-height side gives V,
    /// within 1e-6. A partial side gives Y.
    /// </summary>
    private BevelType GetBevelType(ChamferInfo ch, double thickness)
    {
        if (ch.Directional)
        {
            return BevelType.Directional;
        }
        if (ch.HeightBottom <= 0.0 && ch.HeightTop <= 0.0)
        {
            return BevelType.Straight;
        }
        if (ch.AngleTop > 0.0 && ch.AngleBottom > 0.0 && ch.HeightBottom > 0.0 && ch.HeightTop > 0.0)
        {
            if (ch.HeightTop + ch.HeightBottom >= thickness)
            {
                return BevelType.X;
            }
            return BevelType.K;
        }
        // Example with thickness 10: top 4 and bottom 6 with both angles above zero gives X; top 3
        // and bottom 3 gives K; top 10 alone gives VDS; top 5 alone gives YDS. With top 4, bottom
        // 6 and top angle 0, the two-sided test fails and the first Y test returns YDS.
        if (ch.HeightTop >= thickness - 1E-06)
        {
            return BevelType.VDS;
        }
        if (ch.HeightBottom >= thickness - 1E-06)
        {
            return BevelType.VAS;
        }
        if (ch.HeightTop > 0.0 && ch.HeightTop < thickness)
        {
            return BevelType.YDS;
        }
        if (ch.HeightBottom > 0.0 && ch.HeightBottom < thickness)
        {
            return BevelType.YAS;
        }
        return BevelType.Straight;
    }

    /// <summary>
    /// With pc null, all cuts are taken. Otherwise only the other cuts on the same contour are
    /// taken. The faces already cut there at the arc's midpoint are ORed together.
    /// </summary>
    private BevelEnum GetCuttingInfo(PartPoly orig, Arc2d a, EntityPart part, PrepCut pc)
    {
        List<PrepCut> list = new List<PrepCut>();
        for (int i = 0; i < part.Part.OperationsCount; i++)
        {
            PrepCut prepCut = part.Part.OperationsGet(i) as PrepCut;
            if (pc == null && prepCut != null)
            {
                list.Add(prepCut);
            }
            else if (prepCut != null && prepCut != pc && prepCut.Index == pc.Index)
            {
                list.Add(prepCut);
            }
        }
        // The arc's midpoint param on the contour. Each listed cut that covers it adds its face
        // for the matching edge, and a cut with no matching edge adds None.
        double val = orig.Param(a.MidPoint);
        BevelEnum bevelEnum = BevelEnum.None;
        foreach (PrepCut item in list)
        {
            if (HasParam(item, val))
            {
                int outidx;
                BevelEnum bevelEnum2 = FindEnum(item, a, out outidx);
                bevelEnum |= bevelEnum2;
            }
        }
        return bevelEnum;
    }

    /// <summary>
    /// A span of one full turn or more covers every param. Otherwise params are turned into angles
    /// so the wrap past 1 is handled by the angle test, going CW for negative spans.
    /// </summary>
    private bool HasParam(PrepCut pc, double val)
    {
        if (pc.ParametricLength >= 1.0 || pc.ParametricLength <= -1.0)
        {
            return true;
        }
        // Example: start 0.9 and length 0.2 give end 1.1; a value of 0.05 becomes an angle inside
        // the CCW sweep from 0.9 to 1.1 turns, so it is covered.
        double start = pc.Start;
        double end = pc.Start + pc.ParametricLength;
        val *= Math.PI * 2.0;
        start *= Math.PI * 2.0;
        end *= Math.PI * 2.0;
        return Calc.IsAngleBetween(val, start, end, (pc.ParametricLength < 0.0) ? Direction.CW : Direction.CCW);
    }

    /// <summary>
    /// An edge matches when the two arcs are within 1e-6 at the midpoint or quarter points. An edge
    /// beyond the bevelinfo entries uses the last entry.
    /// </summary>
    private BevelEnum FindEnum(PrepCut pc, Arc2d a, out int idx)
    {
        idx = 0;
        PartPoly partPoly = pc.GetPoly().SubPoly(pc.Start, pc.ParametricLength);
        for (int i = 0; i < partPoly.EdgeCount; i++)
        {
            Arc2d arc2d = partPoly.Arc(i);
            // Edges shorter than 1e-6 are skipped in the match.
            if (arc2d.Length >= 1E-06)
            {
                double midDist = a.Distance(arc2d.MidPoint);
                double quarterDist = a.Distance(arc2d.Eval(0.25));
                double threeQuarterDist = a.Distance(arc2d.Eval(0.75));
                double reverseDist = arc2d.Distance(a.MidPoint);
                if (midDist < 1E-06 || quarterDist < 1E-06 || threeQuarterDist < 1E-06 || reverseDist < 1E-06)
                {
                    // On a match idx is the edge's index; with no match it stays 0 and None is
                    // returned.
                    idx = i;
                    if (pc.bevelinfo.Count > 0)
                    {
                        if (i >= pc.bevelinfo.Count)
                        {
                            return pc.bevelinfo[pc.bevelinfo.Count - 1].Second;
                        }
                        return pc.bevelinfo[i].Second;
                    }
                    // A cut without bevelinfo entries reports Directional only when its mode is
                    // Directional.
                    if (pc.bevel == BevelMode.Directional)
                    {
                        return BevelEnum.Directional;
                    }
                    return BevelEnum.None;
                }
            }
        }
        return BevelEnum.None;
    }

    /// <summary>
    /// True when any edge of pp of at least 1e-6 length touches a within 1e-6 by the same
    /// four-point test FindEnum uses. One touching point is enough, so an arc that only partly
    /// overlaps the stretch counts as in range.
    /// </summary>
    private bool InRange(PartPoly pp, Arc2d a)
    {
        for (int i = 0; i < pp.EdgeCount; i++)
        {
            Arc2d arc2d = pp.Arc(i);
            if (arc2d.Length >= 1E-06)
            {
                double midDist = a.Distance(arc2d.MidPoint);
                double quarterDist = a.Distance(arc2d.Eval(0.25));
                double threeQuarterDist = a.Distance(arc2d.Eval(0.75));
                double reverseDist = arc2d.Distance(a.MidPoint);
                if (midDist < 1E-06 || quarterDist < 1E-06 || threeQuarterDist < 1E-06 || reverseDist < 1E-06)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private void button1_Click(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Close button; the designer also makes it the AcceptButton and CancelButton, so Enter and Esc
    /// close the form too.
    /// </summary>
    private void button2_Click(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Same as Add but in Auto mode, which passes false for both SubContour flags.
    /// </summary>
    private void AutoButton_Click(object sender, EventArgs e)
    {
        groupBox1.Focus();
        Visible = false;
        PerformCut(auto: true);
        Visible = true;
    }

    private void button3_Click(object sender, EventArgs e)
    {
        // Undo puts back the last snapshot and pops it. The undo list can shrink to empty, and
        // after that nothing happens.
        if (undo.Count > 0)
        {
            prt = undo[undo.Count - 1];
            // The drawing gets the snapshot object itself back; the next ReplaceEntity pushes it
            // onto the stack again before copying it.
            CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, ent, prt);
            undo.RemoveAt(undo.Count - 1);
            // Preview and Undo state are rebuilt from the restored part.
            UpdateAll();
        }
    }

    /// <summary>
    /// Saves the settings under the same keys Load reads. The tilt saved is manualtilt, not the
    /// Tilt control, which may be showing the machine value.
    /// </summary>
    private void BevelCutForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        using UserConfig userConfig = new UserConfig(LT.vpk(), false, false);
        userConfig[LT.rvj()] = NormalLead.SelectedLead.Name;
        userConfig[LT.rvk()] = CornerLead.SelectedLead.Name;
        userConfig[LT.swo()] = TiltedPiercing.Checked;
        userConfig[LT.rvl()] = Loops.Checked;
        userConfig[LT.goo()] = Standoff.Value;
        userConfig[LT.jec()] = LoopMinRadius.Value;
        userConfig[LT.gos()] = SpeedByThickness.Checked;
        userConfig[LT.vpl()] = AllCorners.Checked;
        userConfig[LT.jei()] = manualtilt;
        userConfig[LT.vpm()] = ByMachine.Checked;
        userConfig[LT.vpn()] = TurnAngle.Value;
    }

    private void Loops_CheckedChanged(object sender, EventArgs e)
    {
        groupBox1.Enabled = Loops.Checked;
    }

    /// <summary>
    /// Checked shows the machine's max tilt read-only; unchecked brings back the stored manual
    /// value for editing.
    /// </summary>
    private void ByMachine_CheckedChanged(object sender, EventArgs e)
    {
        Tilt.Value = (ByMachine.Checked ? mac.HeadMaxTilt : manualtilt);
        Tilt.Enabled = !ByMachine.Checked;
    }

    private void Specific_CheckedChanged(object sender, EventArgs e)
    {
        panel2.Enabled = Specific.Checked;
    }

    /// <summary>
    /// Setting Tilt.Value in code does not raise Validated, so only user edits reach manualtilt.
    /// </summary>
    private void Tilt_Validated(object sender, EventArgs e)
    {
        manualtilt = Tilt.Value;
    }

    /// <summary>
    /// Flags that bevel definition was requested and closes the form.
    /// </summary>
    private void button15_Click(object sender, EventArgs e)
    {
        bevdefine = true;
        Close();
    }

    /// <summary>
    /// The Clear button sets the loop minimum radius to zero.
    /// </summary>
    private void button3_Click_1(object sender, EventArgs e)
    {
        LoopMinRadius.Value = 0.0;
    }

    /// <summary>
    /// Deletes one cut picked by its red curve. The part is snapshotted first so the removal can be
    /// undone, the form hides, and the preview is greyed while picking. If nothing is picked, no
    /// cut is removed but the snapshot stays on the stack. UpdateAll then rebuilds the preview from
    /// the part, restoring colours.
    /// </summary>
    private void button4_Click(object sender, EventArgs e)
    {
        groupBox1.Focus();
        ReplaceEntity();
        Visible = false;
        BevAPI.MainForm.Focus();
        BevAPI.Viewport.Focus();
        BevAPI.Viewport.Capture = true;
        try
        {
            foreach (devDept.Eyeshot.Entities.Entity entity in entities)
            {
                entity.Color = Color.Gray;
            }
            List<ICurve> list = new List<ICurve>();
            // Only the curves registered by Quadify are offered, one per plotted cut.
            foreach (ICurve key in dict_ent.Keys)
            {
                list.Add(key);
            }
            ICurve iCurve = BevAPI.SelectICurve(DALVEREX.DORROTRA.LTF.Delete, list, out var _, out var _, null, null);
            if (iCurve != null)
            {
                // A selected key always maps to a cut, because dict_ent is filled only in Quadify.
                PrepCut prepCut = dict_ent[iCurve];
                if (prepCut != null)
                {
                    prt.Part.OperationsRemove(prepCut);
                }
            }
            UpdateAll();
        }
        catch
        {
        }
        finally
        {
            // The form always reappears, even when picking threw.
            BevAPI.Invalidate();
            Visible = true;
        }
    }

    private void BevelCutForm_Shown(object sender, EventArgs e)
    {
        // The axonometric view is set only for the first showing.
        if (first)
        {
            BevAPI.Viewport.SetView(devDept.Eyeshot.viewType.Axonometric, true, false);
            BevAPI.Viewport.AnimateCamera = true;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout and event wiring. UndoBtn calls button3_Click, the Clear button calls
    /// button3_Click_1, and button4 is the delete-cut button. Loops, ByMachine, Specific and Tilt
    /// have handlers that keep enabled states and the manual tilt in step.
    /// </summary>
    private void InitializeComponent()
    {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BevelCutForm));
            this.label1 = new System.Windows.Forms.Label();
            this.Loops = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.NormalLead = new Cam2d2.LeadCombo();
            this.LoopMinRadius = new DALVEREX.DORROTRA.UniEdit();
            this.Standoff = new DALVEREX.DORROTRA.UniEdit();
            this.TiltedPiercing = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.button3 = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.ByMachine = new System.Windows.Forms.CheckBox();
            this.Tilt = new DALVEREX.DORROTRA.UniEdit();
            this.TurnAngle = new DALVEREX.DORROTRA.UniEdit();
            this.Specific = new System.Windows.Forms.RadioButton();
            this.AllCorners = new System.Windows.Forms.RadioButton();
            this.AutoButton = new System.Windows.Forms.Button();
            this.AddBtn = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.SpeedByThickness = new System.Windows.Forms.RadioButton();
            this.SpeedByEdgeLength = new System.Windows.Forms.RadioButton();
            this.CornerLead = new Cam2d2.LeadCombo();
            this.UndoBtn = new System.Windows.Forms.Button();
            this.button15 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 52);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 77;
            this.label1.Text = "Corner Lead";
            // 
            // Loops
            // 
            this.Loops.AutoSize = true;
            this.Loops.Checked = true;
            this.Loops.CheckState = System.Windows.Forms.CheckState.Checked;
            this.Loops.Location = new System.Drawing.Point(10, 206);
            this.Loops.Name = "Loops";
            this.Loops.Size = new System.Drawing.Size(55, 17);
            this.Loops.TabIndex = 61;
            this.Loops.Text = "Loops";
            this.Loops.UseVisualStyleBackColor = true;
            this.Loops.CheckedChanged += new System.EventHandler(this.Loops_CheckedChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(14, 10);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(63, 13);
            this.label3.TabIndex = 71;
            this.label3.Text = "Normal Lead";
            // 
            // NormalLead
            // 
            this.NormalLead.Location = new System.Drawing.Point(10, 21);
            this.NormalLead.Name = "NormalLead";
            this.NormalLead.Size = new System.Drawing.Size(217, 32);
            this.NormalLead.TabIndex = 70;
            // 
            // LoopMinRadius
            // 
            this.LoopMinRadius.DecimalPlaces = 2;
            this.LoopMinRadius.DefaultColor = System.Drawing.Color.Blue;
            this.LoopMinRadius.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.LoopMinRadius.EditValue = 0D;
            this.LoopMinRadius.Location = new System.Drawing.Point(9, 178);
            this.LoopMinRadius.MaxValue = 180D;
            this.LoopMinRadius.MaxValueEnabled = true;
            this.LoopMinRadius.MinValue = 0D;
            this.LoopMinRadius.MinValueEnabled = true;
            this.LoopMinRadius.Name = "LoopMinRadius";
            this.LoopMinRadius.Size = new System.Drawing.Size(114, 36);
            this.LoopMinRadius.SymbolText = "min radius";
            this.LoopMinRadius.TabIndex = 89;
            this.LoopMinRadius.TextBackColor = System.Drawing.SystemColors.Window;
            this.LoopMinRadius.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.LoopMinRadius.USDecimalPlaces = 3;
            this.LoopMinRadius.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            // 
            // Standoff
            // 
            this.Standoff.DefaultColor = System.Drawing.Color.Blue;
            this.Standoff.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.Standoff.EditValue = 0D;
            this.Standoff.FixedDecimals = true;
            this.Standoff.Location = new System.Drawing.Point(10, 117);
            this.Standoff.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Standoff.MinValue = 0D;
            this.Standoff.MinValueEnabled = true;
            this.Standoff.Name = "Standoff";
            this.Standoff.Size = new System.Drawing.Size(101, 36);
            this.Standoff.SymbolText = "Standoff";
            this.Standoff.TabIndex = 99;
            this.Standoff.TextBackColor = System.Drawing.SystemColors.Window;
            this.Standoff.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.Standoff.USEditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.Standoff.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // TiltedPiercing
            // 
            this.TiltedPiercing.AutoSize = true;
            this.TiltedPiercing.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.TiltedPiercing.Location = new System.Drawing.Point(12, 92);
            this.TiltedPiercing.Name = "TiltedPiercing";
            this.TiltedPiercing.Size = new System.Drawing.Size(92, 17);
            this.TiltedPiercing.TabIndex = 92;
            this.TiltedPiercing.Text = "Tilted Piercing";
            this.TiltedPiercing.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.button3);
            this.groupBox1.Controls.Add(this.panel2);
            this.groupBox1.Controls.Add(this.LoopMinRadius);
            this.groupBox1.Controls.Add(this.Specific);
            this.groupBox1.Controls.Add(this.AllCorners);
            this.groupBox1.Location = new System.Drawing.Point(10, 221);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(228, 220);
            this.groupBox1.TabIndex = 100;
            this.groupBox1.TabStop = false;
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(130, 190);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 225;
            this.button3.Text = "Clear *";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click_1);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.ByMachine);
            this.panel2.Controls.Add(this.Tilt);
            this.panel2.Controls.Add(this.TurnAngle);
            this.panel2.Location = new System.Drawing.Point(9, 65);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(159, 107);
            this.panel2.TabIndex = 224;
            // 
            // ByMachine
            // 
            this.ByMachine.AutoSize = true;
            this.ByMachine.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ByMachine.Location = new System.Drawing.Point(18, 42);
            this.ByMachine.Name = "ByMachine";
            this.ByMachine.Size = new System.Drawing.Size(81, 17);
            this.ByMachine.TabIndex = 218;
            this.ByMachine.Text = "By Machine";
            this.ByMachine.UseVisualStyleBackColor = true;
            this.ByMachine.CheckedChanged += new System.EventHandler(this.ByMachine_CheckedChanged);
            // 
            // Tilt
            // 
            this.Tilt.DefaultColor = System.Drawing.Color.Blue;
            this.Tilt.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.Tilt.EditValue = 0D;
            this.Tilt.Location = new System.Drawing.Point(18, 3);
            this.Tilt.MaxValue = 180D;
            this.Tilt.MaxValueEnabled = true;
            this.Tilt.MinValue = 0D;
            this.Tilt.MinValueEnabled = true;
            this.Tilt.Name = "Tilt";
            this.Tilt.Size = new System.Drawing.Size(121, 36);
            this.Tilt.SymbolText = "Tilt";
            this.Tilt.TabIndex = 216;
            this.Tilt.TextBackColor = System.Drawing.SystemColors.Window;
            this.Tilt.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.Tilt.Validated += new System.EventHandler(this.Tilt_Validated);
            // 
            // TurnAngle
            // 
            this.TurnAngle.DefaultColor = System.Drawing.Color.Blue;
            this.TurnAngle.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
            this.TurnAngle.EditValue = 0D;
            this.TurnAngle.Location = new System.Drawing.Point(18, 65);
            this.TurnAngle.MaxValue = 180D;
            this.TurnAngle.MaxValueEnabled = true;
            this.TurnAngle.MinValue = 0D;
            this.TurnAngle.MinValueEnabled = true;
            this.TurnAngle.Name = "TurnAngle";
            this.TurnAngle.Size = new System.Drawing.Size(121, 36);
            this.TurnAngle.SymbolText = "Turn Angle";
            this.TurnAngle.TabIndex = 220;
            this.TurnAngle.TextBackColor = System.Drawing.SystemColors.Window;
            this.TurnAngle.TextForeColor = System.Drawing.SystemColors.WindowText;
            // 
            // Specific
            // 
            this.Specific.AutoSize = true;
            this.Specific.Location = new System.Drawing.Point(6, 42);
            this.Specific.Name = "Specific";
            this.Specific.Size = new System.Drawing.Size(66, 17);
            this.Specific.TabIndex = 219;
            this.Specific.Text = "Specific";
            this.Specific.UseVisualStyleBackColor = true;
            this.Specific.CheckedChanged += new System.EventHandler(this.Specific_CheckedChanged);
            // 
            // AllCorners
            // 
            this.AllCorners.AutoSize = true;
            this.AllCorners.Checked = true;
            this.AllCorners.Location = new System.Drawing.Point(6, 19);
            this.AllCorners.Name = "AllCorners";
            this.AllCorners.Size = new System.Drawing.Size(74, 17);
            this.AllCorners.TabIndex = 217;
            this.AllCorners.TabStop = true;
            this.AllCorners.Text = "All Corners";
            this.AllCorners.UseVisualStyleBackColor = true;
            // 
            // AutoButton
            // 
            this.AutoButton.FlatAppearance.BorderSize = 0;
            this.AutoButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.AutoButton.Image = global::DALVEREX.DORROTRA.StdBtnIcons.Auto;
            this.AutoButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.AutoButton.Location = new System.Drawing.Point(10, 447);
            this.AutoButton.Name = "AutoButton";
            this.AutoButton.Size = new System.Drawing.Size(28, 28);
            this.AutoButton.TabIndex = 210;
            this.AutoButton.UseVisualStyleBackColor = true;
            this.AutoButton.Click += new System.EventHandler(this.AutoButton_Click);
            // 
            // AddBtn
            // 
            this.AddBtn.FlatAppearance.BorderSize = 0;
            this.AddBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.AddBtn.Image = ((System.Drawing.Image)(resources.GetObject("AddBtn.Image")));
            this.AddBtn.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.AddBtn.Location = new System.Drawing.Point(40, 447);
            this.AddBtn.Name = "AddBtn";
            this.AddBtn.Size = new System.Drawing.Size(28, 28);
            this.AddBtn.TabIndex = 206;
            this.AddBtn.UseVisualStyleBackColor = true;
            this.AddBtn.Click += new System.EventHandler(this.AddBtn_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(88, 482);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 212;
            this.button2.Text = "Close";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // SpeedByThickness
            // 
            this.SpeedByThickness.AutoSize = true;
            this.SpeedByThickness.Checked = true;
            this.SpeedByThickness.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.SpeedByThickness.Location = new System.Drawing.Point(10, 161);
            this.SpeedByThickness.Name = "SpeedByThickness";
            this.SpeedByThickness.Size = new System.Drawing.Size(118, 17);
            this.SpeedByThickness.TabIndex = 213;
            this.SpeedByThickness.TabStop = true;
            this.SpeedByThickness.Text = "Speed by thickness";
            this.SpeedByThickness.UseVisualStyleBackColor = true;
            // 
            // SpeedByEdgeLength
            // 
            this.SpeedByEdgeLength.AutoSize = true;
            this.SpeedByEdgeLength.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.SpeedByEdgeLength.Location = new System.Drawing.Point(10, 180);
            this.SpeedByEdgeLength.Name = "SpeedByEdgeLength";
            this.SpeedByEdgeLength.Size = new System.Drawing.Size(129, 17);
            this.SpeedByEdgeLength.TabIndex = 214;
            this.SpeedByEdgeLength.Text = "Speed by edge length";
            this.SpeedByEdgeLength.UseVisualStyleBackColor = true;
            // 
            // CornerLead
            // 
            this.CornerLead.Location = new System.Drawing.Point(10, 63);
            this.CornerLead.Name = "CornerLead";
            this.CornerLead.Size = new System.Drawing.Size(217, 32);
            this.CornerLead.TabIndex = 76;
            // 
            // UndoBtn
            // 
            this.UndoBtn.Enabled = false;
            this.UndoBtn.FlatAppearance.BorderSize = 0;
            this.UndoBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.UndoBtn.Image = global::DALVEREX.DORROTRA.StdBtnIcons.Undo;
            this.UndoBtn.Location = new System.Drawing.Point(103, 447);
            this.UndoBtn.Name = "UndoBtn";
            this.UndoBtn.Size = new System.Drawing.Size(28, 28);
            this.UndoBtn.TabIndex = 215;
            this.UndoBtn.UseVisualStyleBackColor = true;
            this.UndoBtn.Click += new System.EventHandler(this.button3_Click);
            // 
            // button15
            // 
            this.button15.FlatAppearance.BorderSize = 0;
            this.button15.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button15.Image = ((System.Drawing.Image)(resources.GetObject("button15.Image")));
            this.button15.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button15.Location = new System.Drawing.Point(204, 446);
            this.button15.Name = "button15";
            this.button15.Size = new System.Drawing.Size(34, 29);
            this.button15.TabIndex = 216;
            this.button15.UseVisualStyleBackColor = true;
            this.button15.Click += new System.EventHandler(this.button15_Click);
            // 
            // button4
            // 
            this.button4.FlatAppearance.BorderSize = 0;
            this.button4.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button4.Image = global::DALVEREX.DORROTRA.StdBtnIcons.remove1;
            this.button4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button4.Location = new System.Drawing.Point(71, 447);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(28, 28);
            this.button4.TabIndex = 217;
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // BevelCutForm
            // 
            this.AcceptButton = this.button2;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(250, 516);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.button15);
            this.Controls.Add(this.Loops);
            this.Controls.Add(this.UndoBtn);
            this.Controls.Add(this.SpeedByThickness);
            this.Controls.Add(this.SpeedByEdgeLength);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.AutoButton);
            this.Controls.Add(this.AddBtn);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.Standoff);
            this.Controls.Add(this.TiltedPiercing);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.CornerLead);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.NormalLead);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BevelCutForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Bevel Cut";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BevelCutForm_FormClosing);
            this.Load += new System.EventHandler(this.BevelCutForm_Load);
            this.Shown += new System.EventHandler(this.BevelCutForm_Shown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
    }
}
