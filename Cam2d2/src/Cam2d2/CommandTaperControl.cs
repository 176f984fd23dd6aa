/*
 * Lets the user switch the taper flag, or in ramping mode the ramping flag, on the part polygons
 * of the drawing. Apply gathers the contours and other objects of each non-void part as
 * TaperGeometry regions, plus the prep cut sections of void parts when ramping. It hooks a redraw
 * handler that outlines every region whose flag is on, then shows a second instance of this form
 * as a small modal dialog. The dialog's buttons record a Mode and hide it, and Apply answers by
 * running SelectAndApply, looping until Done. The static rampingMode must be set before that
 * dialog is built, because its constructor reads it to pick the title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Cam2d2
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using DALVEREX.DORROTRA;
    using DALVEREX.Genamo;

    public class CommandTaperControl : Form, DALVEREX.DORROTRA.IUserCommand
    {
        /// <summary>
        /// Regions built by Apply on the instance running the command. The redraw handler and
        /// SelectAndApply read them, and the field is null outside Apply.
        /// </summary>
        private List<Region2d> currentGeoms;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;


        private enum Mode { SelectOn, SelectOff, Done }

        /// <summary>
        /// Set by the buttons of the dialog instance. Apply resets it to Done before each showing,
        /// so closing the dialog any other way ends the loop.
        /// </summary>
        private Mode mode = Mode.Done;


        /// <summary>
        /// Static so the separately created dialog instance sees the mode Apply was called with.
        /// </summary>
        static bool rampingMode = false;

        /// <summary>
        /// Last dialog position, kept across runs. -1 in both means none is stored yet, and the
        /// default start position is used.
        /// </summary>
        static int defaultFormX = -1, defaultFormY = -1;

        public CommandTaperControl()
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
            if (rampingMode)
                this.Text = LTF.SpeedRamping;
        }

        public void GetCommandInfo(
          out string name,
          out string unique_id,
          ref ShortCutEx shortkey)
        {
            name = LTF.TACLAG;
            unique_id = "9cb2e5a5-97a0-41ed-893e-d5e834709ab1";
        }

        public void Execute()
        {
            Apply(false);
        }

        /// <summary>
        /// rampmode true switches ramping flags, false switches taper flags. The highlight handler
        /// is attached before the dialog opens and removed after it closes.
        /// </summary>
        public void Apply(bool rampmode)
        {
            rampingMode = rampmode;

            // 1) build a list of cutting geometry
            currentGeoms = new List<Region2d>();
            CoreAPI.TraverseEntities(delegate(LinkListNode<DALVEREX.DORROTRA.Entity> ent)
            {
                EntityPart ep = ent.Data as EntityPart;
                if (ep != null)
                {
                    if (!ep.Part.Part.VoidPart)
                    {
                        // Raw cutting geoms
                        List<Poly2d> geoms = ep.GetGeometry();
                        // Contours are taken as GetGeometry returns them, with Index as their
                        // position; the redraw and apply code reads Part.Geometry at that same
                        // index.
                        for (int i = 0; i < geoms.Count; i++)
                        {
                            TaperGeometry tg = new TaperGeometry();
                            tg.Index = i;
                            tg.Entity = ent;
                            tg.AddRaw(geoms[i]);
                            tg.Path = DALVEREX.DORROTRA.DirectDrawUtil.ToPath(geoms[i]);
                            tg.Source = CuttingSource.Contour;
                            currentGeoms.Add(tg);

                        }

                        // Other Objects
                        List<PartPoly> oo = ep.Part.Part.OtherObjects;
                        // Other objects are moved into drawing coordinates with the entity matrix
                        // before they are kept.
                        for (int i = 0; i < oo.Count; i++)
                        {
                            TaperGeometry tg = new TaperGeometry();
                            tg.Index = i;
                            tg.Entity = ent;
                            Poly2d geom = oo[i].ToPoly();
                            geom.Transform(ep.Matrix);
                            tg.AddRaw(geom);
                            tg.Path = DALVEREX.DORROTRA.DirectDrawUtil.ToPath(geom);
                            tg.Source = CuttingSource.OtherObject;
                            currentGeoms.Add(tg);

                        }
                    }
                    else // For void parts, as long as we are in ramping mode, we can modify ramping lists
                    {
                        // Void parts contribute only in ramping mode. Each prep cut gives one
                        // region covering its polygon from Start over ParametricLength, with the
                        // cut's own Index and Source.
                        if (rampingMode)
                        {
                            if (ep.Part.Part.VoidPart)
                            {
                                foreach (var op in ep.Part.Operations)
                                {
                                    PrepCut pc = op as PrepCut;
                                    if (pc != null)
                                    {
                                        PartPoly geom = pc.GetPoly();
                                        TaperGeometry trg = new TaperGeometry();
                                        trg.Index = pc.Index;
                                        trg.Entity = ent;
                                        Poly2d geom_wcs = geom.SubPoly(pc.Start, pc.ParametricLength).ToPoly();
                                        geom_wcs.Transform(ep.Matrix);
                                        trg.AddRaw(geom_wcs);
                                        trg.Path = DALVEREX.DORROTRA.DirectDrawUtil.ToPath(geom_wcs);
                                        trg.Source = pc.Source;
                                        currentGeoms.Add(trg);

                                    }
                                }
                            }
                        }
                    }
                }
            });
            DALVEREX.DORROTRA.SystemEvents.OnRedrawWorld += SystemEvents_OnRedrawWorld;
            // Redraws at once so the highlights appear before the dialog opens.
            DALVEREX.DORROTRA.CoreAPI.Redraw();

            // 2) show dialog
            using (CommandTaperControl ctc = new CommandTaperControl())
            {
                // Either coordinate differing from -1 restores the saved position.
                if (defaultFormX != -1 || defaultFormY != -1)
                {
                    ctc.StartPosition = FormStartPosition.Manual;
                    ctc.Left = defaultFormX;
                    ctc.Top = defaultFormY;
                }
                try
                {
                    while (true)
                    {
                        // Buttons one and two hide the dialog, which ends ShowDialog with mode
                        // set. Button three, Esc or closing the window leaves Done.
                        ctc.mode = Mode.Done;
                        ctc.ShowDialog();

                        ctc.StartPosition = FormStartPosition.Manual; // Keep position from second time the dialog is shown
                        defaultFormX = ctc.Left;
                        defaultFormY = ctc.Top;
                        if (ctc.mode == Mode.Done)
                            break;
                        if (ctc.mode == Mode.SelectOn)
                        {
                            SelectAndApply(true);
                        }
                        else if (ctc.mode == Mode.SelectOff)
                        {
                            SelectAndApply(false);
                        }
                    }
                }
                catch (Exception)
                {
                    // The dialog is closed before the exception is passed on unchanged.
                    ctc.Close();
                    throw;
                }
            }
            DALVEREX.DORROTRA.SystemEvents.OnRedrawWorld -= SystemEvents_OnRedrawWorld;
            currentGeoms = null;
        }

        /// <summary>
        /// Outlines each region whose current flag is on, with a line width of 4. The flag is read
        /// from the part at every redraw, so changes made by SelectAndApply show after its Redraw
        /// call.
        /// </summary>
        void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs e)
        {
            if (this.currentGeoms == null)
                return;
            e.painter.Color = 16776960;
            e.painter.LineWidth = 4;
            foreach (TaperGeometry rg in this.currentGeoms)
            {
                if (rg.Path != null)
                {
                    EntityPart ep = (EntityPart)rg.Entity.Data;

                    PartPoly pp;
                    // Regions whose Source is neither Contour nor OtherObject have no flag to look
                    // up here and are not drawn.
                    if (rg.Source == CuttingSource.Contour)
                    {
                        pp = ep.Part.Part.Geometry[rg.Index];
                    }
                    else if (rg.Source == CuttingSource.OtherObject)
                    {
                        pp = ep.Part.Part.OtherObjects[rg.Index];
                    }
                    else
                        continue;

                    if (rampingMode)
                    {
                        if (pp.RampingOn)
                            e.painter.DrawPathT(rg.Path);
                    }
                    else
                    {
                        if (pp.TaperMod)
                            e.painter.DrawPathT(rg.Path);
                    }
                }
            }
        }

        /// <summary>
        /// Select source objects to affect,
        /// and apply taper-on or taper-off to these.
        /// </summary>
        /// <param name="on"></param>
        private void SelectAndApply(bool on)
        {
            // Repeats selection rounds until the selection result is not OK. Each round offers
            // only regions whose flag differs from on. For example, with on true, an already
            // tapered contour is left out, and one switched in this round drops out of the next.
            while (true)
            {
                List<Region2d> changeThese = new List<Region2d>();
                foreach (var g in currentGeoms)
                {
                    TaperGeometry rg = g as TaperGeometry;
                    EntityPart ep = (EntityPart)rg.Entity.Data;

                    PartPoly pp;
                    if (rg.Source == CuttingSource.Contour)
                    {
                        pp = ep.Part.Part.Geometry[rg.Index];
                    }
                    else if (rg.Source == CuttingSource.OtherObject)
                    {
                        pp = ep.Part.Part.OtherObjects[rg.Index];
                    }
                    else
                    {
                        continue;
                    }

                    if (rampingMode)
                    {
                        if ((on && !pp.RampingOn) ||
                            (!on && pp.RampingOn))
                            changeThese.Add(g);
                    }
                    else
                    {
                        if ((on && !pp.TaperMod) ||
                            (!on && pp.TaperMod))
                            changeThese.Add(g);
                    }
                }

                List<Region2d> chosen;
                InputResult selRes = CamAPI.SelectRegions(changeThese, out chosen, true, LTF.DeselectAll + "; " + LTF.SelectObjects, null);


                if (selRes != InputResult.OK)
                    break;

                // Sets the flag on the part polygon itself, not on the region; regions of other
                // sources are skipped here too.
                foreach (var c in chosen)
                {
                    TaperGeometry rg = c as TaperGeometry;

                    // Apply here
                    EntityPart ep = (EntityPart)rg.Entity.Data;

                    PartPoly pp = null;
                    if (rg.Source == CuttingSource.Contour)
                    {
                        pp = ep.Part.Part.Geometry[rg.Index];
                    }
                    else if (rg.Source == CuttingSource.OtherObject)
                    {
                        pp = ep.Part.Part.OtherObjects[rg.Index];
                    }
                    else
                    {
                        continue;
                    }

                    if (rampingMode)
                    {
                        pp.RampingOn = on;
                    }
                    else
                    {
                        pp.TaperMod = on;
                    }
                }

                DALVEREX.DORROTRA.CoreAPI.Redraw();
            }
        }

        /// <summary>
        /// Selectable region tied to a part entity. Depending on Source, Index points into
        /// Part.Geometry or Part.OtherObjects, or is the prep cut index.
        /// </summary>
        private class TaperGeometry : Region2d
        {
            public int Index;
            public LinkListNode<DALVEREX.DORROTRA.Entity> Entity;
            public Turtle.GFXPath Path;
            public CuttingSource Source;
        }

        private void button3_Click(object sender, EventArgs e)
        {
            mode = Mode.Done;
            this.Close();
        }

        /// <summary>
        /// Records the choice and hides the dialog, which hands control back to Apply's loop.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            mode = Mode.SelectOn;
            this.Hide();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            mode = Mode.SelectOff;
            this.Hide();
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
        /// Takes layout and text from the form's resources. button3 is the CancelButton, so Esc
        /// clicks it and sets Done.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommandTaperControl));
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button3
            // 
            this.button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // CommandTaperControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button3;
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommandTaperControl";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
    }
}
