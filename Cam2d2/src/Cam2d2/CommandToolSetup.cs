/*
 * Runs an interactive loop that assigns nozzle tool settings to parts in the drawing: a mask of up
 * to twelve tools and a spacing between them. Execute loads the material and machine and seeds the
 * dialog from the stored system variables. It also hooks a redraw handler that labels each part
 * with its tool numbers while the dialog is in use. Each OK from the dialog carries an action,
 * which is dispatched to a helper before the same dialog is shown again. The finally block unhooks
 * the handler and redraws so the labels go away.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using Turtle;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using Path = System.IO.Path;
namespace Cam2d2
{
    public class CommandToolSetup : IUserCommand
    {
        /// <summary>
        /// Set by Execute. MinimizeDistance reads mat.PartDistance and the instance Apply reads
        /// mac, so both helpers depend on Execute having run first.
        /// </summary>
        Material2 mat;
        Machine2 mac;

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.ToolSetup;
            unique_id = Key.PartToolSetup;
        }

        public void Execute()
        {
            // Returns before any state is loaded or any event is hooked if the current file cannot
            // be written.
            if (!CoreAPI.CanWriteFile(true)) return;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            int mask = CamAPI.SystemVariables.NozzleTools;
            double dist = CamAPI.SystemVariables.NozzleDist;
            // A stored spacing below 1e-07 counts as unset and is replaced by the machine's
            // default tool distance.
            if (dist < 1e-07) dist = mac.ToolDistance;
            // The handler is attached before the redraw so labels appear at once. An equal
            // delegate is removed in finally, which detaches it even on early return or exception.
            SystemEvents.OnRedrawWorld += new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            try
            {
            using (ToolSetupForm tsf = new ToolSetupForm(mask, dist))
            {
                // Each action button closes the dialog with OK. After the helper runs, the same
                // form instance is shown again, so its fields carry over between rounds.
                while (tsf.ShowDialog() == DialogResult.OK)
                {
                    switch (tsf.Action)
                    {
                        case ToolSetupAction.PropertyPicker: PickProperties(tsf); break;
                        case ToolSetupAction.Apply: Apply(tsf); break;
                        case ToolSetupAction.PickDistance: PickDistance(tsf, mac); break;
                        case ToolSetupAction.PickActiveDistance: PickActiveDistance(tsf, mac); break;
                        case ToolSetupAction.MinimizeDistance: MinimizeDistance(tsf, mac); break;
                        case ToolSetupAction.EqualDistance: EqualDistance(tsf, mac); break;
                        case ToolSetupAction.Explode: Explode(); break;
                        case ToolSetupAction.Auto: Auto(); break;
                        // An unknown action leaves Execute, and the finally block still unhooks
                        // the handler.
                        default: return;
                    }
                }
            }
            }
            finally
            {
                SystemEvents.OnRedrawWorld -= new EventHandler<RedrawEventArgs>(SystemEvents_OnRedrawWorld);
                CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            }
        }
        void Auto() 
        {
            CommandToolSetupAuto cmd = new CommandToolSetupAuto();
            cmd.Execute();
        }
        void Explode()
        {
            CommandToolSetupExplode cmd = new CommandToolSetupExplode();
            cmd.Execute();
        }
        /// <summary>
        /// Labels every EntityPart, starting at the first node of its first polygon. Mask bits are
        /// tested from the lowest (tool 1) up to tool 12. Once the first set bit has been drawn,
        /// the position steps by tc.Distance along tc.Dir for every later tool, set or not, so gaps
        /// in the mask leave gaps between labels. Example: mask 0b101, Distance 10, LeftToRight
        /// draws "1" at x, skips tool 2 at x+10 and draws "3" at x+20.
        /// </summary>
        void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs re)
        {
            Turtle.Painter pr = re.painter;
            double size = 20;

            pr.AntiGrain = true;
            pr.Font = Globals.NumberFont;

            CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> e)
            {
                EntityPart ep = e.Data as EntityPart;
                if (ep != null)
                {
                    ToolConfig tc = ep.Tools;
                    bool draw = false;
                    int mask = tc.Mask;
                    List<Poly2d> geo = ep.GetGeometry();
                    // A part with no polygons, or with an empty first polygon, gets no labels.
                    if (geo.Count > 0 && geo[0].NodeCount > 0)
                    {
                        Point2d position = new Point2d(geo[0][0]);
                        for (int i = 1; i <= 12; ++i)
                        {
                            if ((mask & 1) != 0)
                            {
                                draw = true;
                                pr.DrawTextT(i.ToString(), position.x, position.y,
                                    size * DirectDrawUtil.WorldScale, 0, Turtle.TextAlign.BottomCenter);
                            }
                            mask >>= 1;
                            if (draw)
                            {
                                if(tc.Dir == ToolDirection.LeftToRight) position.x += tc.Distance;
                                else if(tc.Dir == ToolDirection.RightToLeft) position.x -= tc.Distance;
                                else if (tc.Dir == ToolDirection.BottomToTop) position.y += tc.Distance;
                                else if (tc.Dir == ToolDirection.TopToBottom) position.y -= tc.Distance;
                            }
                        }
                    }
                }
            }
                );
        }
        /// <summary>
        /// Takes a picked sheet's usable length along the machine's tool direction, which is the
        /// extent minus the collar on both sides. It divides that by the form's tool range, clamps
        /// the result to the machine limits and writes it into the form. Example: width 1000,
        /// collar 10 and range 4 give (1000-20)/4 = 245.
        /// </summary>
        void EqualDistance(ToolSetupForm tsf, Machine2 mac)
        {
            LinkListNode<Entity> ent;
            if (CoreAPI.SelectEntity(out ent, LTF.SelectSheet,null,
                (Entity e) => e is EntitySheet)
                != InputResult.OK) return; 
            EntitySheet sheet = ent.Data as EntitySheet;
            double buildSize = 0;
            if(mac.ToolDirection == ToolDirection.BottomToTop ||
                mac.ToolDirection == ToolDirection.TopToBottom)
                buildSize = sheet.Extents.Height - sheet.CollarWidth * 2;
            else 
                buildSize = sheet.Extents.Width - sheet.CollarWidth * 2;
            int range = tsf.ToolRange();
            // Forcing a non-positive range to 1 keeps the division from dividing by zero or
            // flipping the sign.
            if (range <= 0) range = 1;
            buildSize /= range;
            if (buildSize < mac.ToolMinDistance) 
                buildSize = mac.ToolMinDistance;
            else if (buildSize > mac.ToolMaxDistance) 
                buildSize = mac.ToolMaxDistance;
            tsf.uniEdit1.Value = buildSize;
            tsf.SetActiveToolDist();
        }
        /// <summary>
        /// Computes the tightest spacing along the tool direction at which the selected parts still
        /// keep a user-given gap. It gathers every part's polygons, asks for the gap, clamps the
        /// result to the machine limits, then applies it to the same selection and updates the
        /// form.
        /// </summary>
        void MinimizeDistance(ToolSetupForm tsf, Machine2 mac)
        {
            InputSelect sel = new InputSelect(LTF.SelectParts,
                null, 
                InputSelectStyle.UseExisting);
            sel.Filter += delegate(Entity e) 
            {
                if (!(e is EntityPart)) return false;
                return true;
            };
            if (sel.Activate() != InputResult.OK) return;

            Extents2d e2d = new Extents2d();
            List<Poly2d> pl = new List<Poly2d>();
            foreach (LinkListNode<Entity> ent in sel.SelectedEntites)
            {
                EntityPart ep = ent.Data as EntityPart;
                Region2d reg = ep.Part.ToRegionAll();
                // The outlines are moved into drawing coordinates so parts are compared where they
                // actually sit.
                reg.Transform(ep.Matrix);
                e2d.Append(reg.Extents);
                pl.AddRange(reg.Polys);
            }
            Vector2d dir = new Vector2d(1, 0);
            if (mac.ToolDirection == ToolDirection.BottomToTop || 
                mac.ToolDirection == ToolDirection.TopToBottom) 
                dir = new Vector2d(0, 1);
            double sep = mat.PartDistance;
            if (CoreAPI.GetDist(out sep, null, LTF.PartDistance, sep, null) == InputResult.Cancel) return;
            // A negative gap is treated as zero.
            if (sep < 0) sep = 0;
            // Every outline is grown by half the gap, so two grown outlines that just touch leave
            // the full gap between the originals.
            double d = SeparationDistance(pl, dir, sep * 0.5);
            if (d < mac.ToolMinDistance) d = mac.ToolMinDistance;
            else if (d > mac.ToolMaxDistance) d = mac.ToolMaxDistance;
            tsf.uniEdit1.Value = d;
            // Reads the current mask back from the form along with the value just set.
            tsf.GetData(out d, out int mask);
            Apply(mask, d, sel, mac.ToolDirection);
            tsf.SetActiveToolDist();
        }
        /// <summary>
        /// Grows each polygon by off with OffsetRound and flattens it with a tolerance of 0.01% of
        /// the overall extent. It then shifts a copy of each grown polygon by len, twice the larger
        /// extent, along dir. BumpDistance.Distance is called with the opposite direction and a
        /// limit of 3*len, and its result is taken as the copy's travel back toward the originals.
        /// len minus that travel is returned. Example: len 200 and a travel of 150 give 50.
        /// </summary>
        double SeparationDistance(List<Poly2d> pl, Vector2d dir, double off)
        {
            dir.Normalize();
            List<Poly2d> pl1 = new List<Poly2d>();
            List<Poly2d> pl2 = new List<Poly2d>();
            Extents2d e = new Extents2d();
            foreach (Poly2d p in pl) e.Append(p.Extents);
            double tol = Math.Max(e.Width, e.Height) * 0.0001;
            foreach(Poly2d p in pl)
            {
                Poly2d poly = new Poly2d(p);
                poly = poly.OffsetRound(off);
                pl1.Add(poly.Flatten(tol, 
                    FlattenMode.AsIs));
            }
            double len = Math.Max(e.Width, e.Height) * 2;
            foreach (Poly2d p in pl1)
            {
                Poly2d poly = new Poly2d(p);
                poly.Translate(dir * len);
                pl2.Add(poly);
            }
            double d = BumpDistance.Distance(pl2, pl1, dir.Angle + Math.PI, len * 3);
            return len - d;
        }
        void PickDistance(ToolSetupForm tsf, Machine2 mac)
        {
            double dist;
            if (CoreAPI.GetDist(out dist, null, LTF.SpecifyDistance)
                != InputResult.OK) return;
            // A measured distance outside the machine's min/max shows a message and leaves the
            // form unchanged.
            if (!CheckToolDistanceWithErrorMessage(mac, dist)) return;
            tsf.uniEdit1.Value = dist;
            tsf.SetActiveToolDist();
        }
        void PickActiveDistance(ToolSetupForm tsf, Machine2 mac)
        {
            double dist;
            if (CoreAPI.GetDist(out dist, null, LTF.SpecifyDistance)
                != InputResult.OK) return;
            // No machine range check is done here; the form's TrySetActiveToolDist receives the
            // raw value.
            tsf.TrySetActiveToolDist(dist);
        }
        private bool CheckToolDistanceWithErrorMessage(Machine2 mac , double dist)
        {
            if (dist < mac.ToolMinDistance || dist > mac.ToolMaxDistance)
            {
                MessageBox.Show(LTF.ToolDistanceOutOfMachineRange);
                return false;
            }
            return true;
        }
        void Apply(ToolSetupForm tsf)
        {
            tsf.GetData(out double dist, out int mask);
            // A mask of 0 means no tools are chosen, and it is rejected before anything is stored.
            if (mask == 0)
            {
                MessageBox.Show(LTF.InvalidValue);
                return;
            }
            // The values are stored before selection, so they become the next defaults even if the
            // selection is cancelled.
            CamAPI.SystemVariables.NozzleTools = mask;
            CamAPI.SystemVariables.NozzleDist = dist;
            InputSelect sel = new InputSelect(LTF.SelectParts,
                null, 
                InputSelectStyle.UseExisting);
            sel.Filter += delegate(Entity e) 
            {
                if (!(e is EntityPart)) return false;
                return true;
            };
            if (sel.Activate() != InputResult.OK) return;
            Apply(mask, dist, sel, mac.ToolDirection);
        }
        /// <summary>
        /// Replaces each selected part with a copy whose ToolConfig uses the machine's tool
        /// direction. Material and machine are re-read here because the method is static, and one
        /// redraw follows the whole batch.
        /// </summary>
        static void Apply(int mask, double dist, InputSelect sel, ToolDirection dir)
        {
            CamAPI.GetMatMacOrDefault(out Material2 mat, out Machine2 mac);
            foreach (LinkListNode<Entity> ent in sel.SelectedEntites)
            {
                EntityPart part = new EntityPart((EntityPart)ent.Data);
                part.Tools = new ToolConfig(mask, dist, mac.ToolDirection);
                CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, ent, part);
            }
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
        }
        /// <summary>
        /// Copies the distance and mask of a picked part into the form so they can be reused for
        /// other parts.
        /// </summary>
        void PickProperties(ToolSetupForm tsf)
        {
            LinkListNode<Entity> ent;
            if (CoreAPI.SelectEntity(out ent, LTF.SelectObject,null, 
                delegate(Entity e)
                {
                    if (!(e is EntityPart)) return false;
                    return true;
                }
                ) != InputResult.OK) return;
            EntityPart ep = ent.Data as EntityPart;
            tsf.SetData(ep.Tools.Distance, ep.Tools.Mask);
        }
    }
}
