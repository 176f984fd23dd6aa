/*
 * Runs the hatch dialog in a loop, letting the user build a boundary region and then either create
 * a new hatch entity or rewrite an existing one. Apply seeds the shared form state, and each time
 * the dialog closes it reports an action. Select and Pick add polygons to the form's selected
 * region, Distance and Angle read values from the drawing into the global hatch variables, and the
 * dialog reopens after a redraw. OK with a non-empty region commits and leaves; OK with an empty
 * region just reopens. PaintSelected draws the collected region as temporary graphics during
 * Select and Pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
    public class CommandHatch : IUserCommand
    {
        /// <summary>
        /// Only the name and id are set; shortkey is left as passed in.
        /// </summary>
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Hatch;
            unique_id = Encryption.HatchUnique;
        }
        /// <summary>
        /// Passing null makes Apply create a new hatch rather than edit an existing one.
        /// </summary>
        public void Execute()
        {
             Apply(null);
        }

        /// <summary>
        /// With cur set, the dialog starts from that hatch's boundary and settings, and OK writes
        /// the dialog values back into cur instead of adding an entity; with cur null the region
        /// starts empty.
        /// </summary>
        public void Apply(EntityHatch cur)
        {
            Drawing dr = CoreAPI.GetDrawingOrExcept();

            // The form and its region live as long as this command object, so the previous run's
            // boundary must be dropped first.
            pf.selected.Clear();
            pf.cur = cur;
            if (cur != null)
            {
                // Copying cur's settings into the global hatch variables lets the dialog show
                // them, and the same variables feed the write-back below.
                pf.selected = cur.ToRegion();
                CadAPI.Variables.HatchSpacing = cur.spacing;
                CadAPI.Variables.HatchAngle = cur.angle;
                CadAPI.Variables.HatchScale = cur.PatternScale;
                CadAPI.Variables.HatchPattern = cur.PatternName;
                CadAPI.Variables.HatchStyleMode = cur.style;
            }
            // The loop continues only while the dialog closes with OK; the action field tells
            // which button caused it. Every action other than Cancel or a finished OK falls
            // through to the redraw and reopens the dialog.
            while (pf.ShowDialog() == DialogResult.OK)
            {
                // After the first showing the form switches to manual positioning, so later
                // reopenings use its Location; the flag is a field, so this also holds across
                // Apply calls.
                if (first)
                {
                    first = false;
                    pf.StartPosition = FormStartPosition.Manual;
                }

                if (pf.action == HatchFormResultEnum.Cancel)
                    break;
                
                if (pf.action == HatchFormResultEnum.OK)
                {
                    // An empty region skips all of this, and the dialog simply reopens.
                    if (pf.selected.Count > 0)
                    {
                        CadAPI.Variables.HatchSpacing = pf.Distance.Value;
                        CadAPI.Variables.HatchAngle = pf.Angle.Value;
                        // A Pattern style whose pattern name is the solid one is stored as the
                        // Solid style, so both the edit path and the new-hatch path see Solid.
                        if (CadAPI.Variables.HatchStyleMode == HatchStyle.Pattern &&
                            CadAPI.Variables.HatchPattern == Encryption.PatternSolid)
                            CadAPI.Variables.HatchStyleMode = HatchStyle.Solid;
                        // Editing changes the existing entity in place; no new entity is added.
                        if (cur != null)
                        {
                            cur.spacing = CadAPI.Variables.HatchSpacing;
                            cur.angle = CadAPI.Variables.HatchAngle;
                            cur.PatternScale = CadAPI.Variables.HatchScale;
                            cur.PatternName = CadAPI.Variables.HatchPattern;
                            cur.style = CadAPI.Variables.HatchStyleMode;
                            break;
                        }
                        else
                        {
                            EntityHatch hatch;

                            // Pattern hatches take the pattern name and scale from the variables,
                            // and every other style takes the style and the dialog distance; both
                            // use the dialog angle and the centre of the region's extents.
                            if (CadAPI.Variables.HatchStyleMode == HatchStyle.Pattern)
                            {
                                hatch = new EntityHatch(pf.selected,
                                                        CadAPI.Variables.HatchPattern,
                                                        pf.Angle.Value,
                                                        CadAPI.Variables.HatchScale,
                                                        pf.selected.Extents.Center);
                                double a, d;
                                hatch.GetAngleSpacing(out a, out d);
                                // A hatch that would exceed MaxHatch lines is not added; the user
                                // is told and the command ends.
                                if (hatch.TooManyLines(CadAPI.CADSystemVariables.MaxHatch))
                                {
                                    MessageBox.Show(LTF.NotPossible);
                                    break;
                                }
                                else
                                    CoreAPI.AddEntity(dr, hatch);
                            }
                            else
                            {
                                hatch = new EntityHatch(pf.selected,
                                                        CadAPI.Variables.HatchStyleMode,
                                                        pf.Angle.Value,
                                                        pf.Distance.Value,
                                                        pf.selected.Extents.Center);
                                if (hatch.TooManyLines(CadAPI.CADSystemVariables.MaxHatch))
                                {
                                    MessageBox.Show(LTF.NotPossible);
                                    break;
                                }
                                else
                                    CoreAPI.AddEntity(dr, hatch);
                            }
                            // After a successful add the command ends; it does not reopen for
                            // another hatch.
                            break;
                        }
                    }
                }
                else if (pf.action == HatchFormResultEnum.Distance)
                {
                    double dist;
                    // Only an OK result updates HatchSpacing; the dialog reopens either way.
                    if (CoreAPI.GetDist(out dist,
                                        null,
                                        LTF.SpecifyDistance,
                                        null,
                                        null) == InputResult.OK)
                        CadAPI.Variables.HatchSpacing = dist;
                }
                else if (pf.action == HatchFormResultEnum.Angle)
                {
                    double ang;
                    // Same for the angle: only an OK result changes HatchAngle.
                    if (CoreAPI.GetAngle(out ang,
                                         null,
                                         LTF.SpecifyAngle,
                                         null,
                                         null) == InputResult.OK)
                        CadAPI.Variables.HatchAngle = ang;
                }
                else if (pf.action == HatchFormResultEnum.Select)
                {
                    InputSelect ss = new InputSelect(PromptString(), null, InputSelectStyle.Reselect);
                    // Hatches, dimensions and text cannot be chosen as boundaries; the Pick path
                    // skips the same three types.
                    ss.Filter += (Entity e) =>
                    {
                        if (e is EntityHatch ||
                            e is EntityDim ||
                            e is EntityText)
                            return false;
                        else
                            return true;
                    };
                    // Keeps the region collected so far on screen while the user selects.
                    ss.PaintTempGraphicsDelegate += PaintSelected;
                    if (ss.Activate() == InputResult.OK)
                    {
                        foreach (LinkListNode<Entity> node in ss.SelectedEntites)
                        {
                            // An entity whose region is null adds nothing; polygons are appended,
                            // so repeated selections accumulate.
                            Region2d reg = node.Data.ToRegion(CoreAPI.SystemVariables.FlattenAccuracy);
                            if (reg != null)
                                pf.selected.Polys.AddRange(reg.Polys);
                        }
                    }
                }
                else if (pf.action == HatchFormResultEnum.Pick)
                {
                    Point2d p;
                    // Picks repeat until the point prompt returns anything other than OK; each
                    // accepted point adds the region enclosing it.
                    while (CoreAPI.GetPoint(out p,
                                            null,
                                            LTF.SpecifyPoint,
                                            (XORDrawer s) =>
                                            {
                                                PaintSelected(s);
                                            },
                                            null,
                                            GetPointFlags.SetLastPoint) == InputResult.OK)
                    {
                        BoundaryPoly2d outline = new BoundaryPoly2d();

                        // ext2 keeps the visible rectangle while ext is scaled by 3 about its
                        // centre; the view is zoomed to ext for the entity search and then
                        // restored to ext2. A visible window 100 wide becomes 300 wide with the
                        // same centre.
                        Extents2d ext = DirectDrawUtil.VisibleWorldRect(CoreAPI.CurrentDrawing);

                        Extents2d ext2 = new Extents2d(ext);
                        ext.Scale(3, ext.Center);
                        DirectDrawUtil.ZoomWindow(CoreAPI.CurrentDrawing, ext);
                        List<LinkListNode<Entity>> vis_ents;
                        InputSelect.FindEntsInBox(true, ext, out vis_ents, CoreAPI.CurrentDrawing, null);
                        DirectDrawUtil.ZoomWindow(CoreAPI.CurrentDrawing, ext2);

                        // Boundary candidates are the entities found in the enlarged box, minus
                        // dimensions, hatches and text.
                        foreach (LinkListNode<Entity> node in vis_ents)
                        {
                            if (!(node.Data is EntityDim ||
                                  node.Data is EntityHatch ||
                                  node.Data is EntityText))
                                outline.Add(node.Data.ToRegion(CoreAPI.SystemVariables.FlattenAccuracy));
                        }
                        {
                            // Progress is the callback passed to the computation and answers false
                            // once Escape is held; a null result adds nothing.
                            Region2d reg = outline.Compute(p, Progress, true);

                            if (reg != null)
                                pf.selected.Polys.AddRange(reg.Polys);
                        }
                    }
                }

                // Redraws so the updated region and view show before the dialog reappears.
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            }
        }

        /// <summary>
        /// Returns true while Escape is not pressed; cnt is not used.
        /// </summary>
        bool Progress(int cnt) { return !CoreAPI.IsEscapeDown(); }

        /// <summary>
        /// Draws every arc edge of the collected region from its start, end and bulge on the XOR
        /// overlay, with the pen set once before the loop.
        /// </summary>
        void PaintSelected(XORDrawer s)
        {
            s.SetPen(false, 2, ColorUtil.DORROTRAIntToRGB(20), false);
            foreach (Poly2d poly in pf.selected.Polys)
            {
                foreach (Arc2d a in poly)
                {
                    s.DrawWorldArc(a.Start.X, a.Start.Y, a.End.X, a.End.Y, a.Bulge);
                }
            }
        }

        /// <summary>
        /// The style label defaults to Diagonal and becomes Cross or Solid for those modes; the
        /// result is the select-objects text, a colon and the label passed through NotifyString.
        /// </summary>
        internal static string PromptString()
        {
            string style = LTF.Diagonal;
            if (CadAPI.Variables.HatchStyleMode == HatchStyle.Cross)
                style = LTF.Cross;
            else if (CadAPI.Variables.HatchStyleMode == HatchStyle.Solid)
                style = LTF.Solid;

            return LTF.SelectObjects + ": " + CoreAPI.NotifyString(style);
        }

        /// <summary>
        /// Shared by every Apply call on this instance, like pf below.
        /// </summary>
        bool first = true;
        HatchForm pf = new HatchForm();
        
        public CommandHatch()
        { }

        // The colour option's key in the hatch and solid prompts.
        public static readonly ShortCutEx HotKey_Color = new ShortCutEx("C");
    }
}
