using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using DALVEREX.DORROTRA;
using Entity = devDept.Eyeshot.Entities.Entity;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Dialog that edits a FixtureProp in place and drives a FixtureEvent. Each field is written
    /// back to prop as soon as its control validates, so prop always holds the latest committed
    /// entries.
    /// </summary>
    internal class FixtureForm : NonModalForm, IHelpIDOverride
    {
        /// <summary>
        /// Set once by the constructor and never null-checked, so it must be non-null before any of
        /// the three buttons is pressed.
        /// </summary>
        private FixtureEvent evt;
        /// <summary>
        /// 0 means the next button1 press calculates positions; 1 means positions are shown and
        /// button1 resets them. FixtureForm_Shown reads this value to restore the button state when
        /// the form reopens.
        /// </summary>
        public int mode;
        /// <summary>
        /// Read only in FixtureForm_Shown and assigned field by field by the handlers. Nothing in
        /// the form checks it for null, so it must be set before the form is shown.
        /// </summary>
        private FixtureProp prop;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox4;
        private UniEdit Thickness;
        private UniEdit ToolDiameter;
        private System.Windows.Forms.CheckBox UseMachineToolDiameter;
        private UniEdit HoldersY;
        private UniEdit HoldersX;
        /// <summary>
        /// Clicking this picture cycles Slots, and clicking pictureBox3 toggles UseCutouts.
        /// pictureBox1 and pictureBox4 only show the images set by the clamp CheckedChanged
        /// handlers, and no code here changes pictureBox5.
        /// </summary>
        private System.Windows.Forms.PictureBox pictureBox2;
        private UniEdit SlotGap;
        private System.Windows.Forms.ComboBox Slots;
        private UniEdit SlotLength;
        private System.Windows.Forms.PictureBox pictureBox4;
        private UniEdit InternalHeight;
        private UniEdit InternalDY;
        private UniEdit InternalDX;
        private System.Windows.Forms.PictureBox pictureBox5;
        private UniEdit BaseY;
        private UniEdit BaseX;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.CheckBox UseCutouts;
        private UniEdit CutoutY;
        private UniEdit CutoutX;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.PictureBox pictureBox1;
        private UniEdit ExternalHeight;
        private UniEdit ExternalDY;
        private UniEdit ExternalDX;
        private System.Windows.Forms.CheckBox InternalClamp;
        private UniEdit InternalGap;
        private System.Windows.Forms.CheckBox ExternalClamp;
        private UniEdit ExternalGap;
        /// <summary>
        /// Cleared while FixtureForm_Shown loads prop into the controls. This stops
        /// Slots_SelectedIndexChanged from writing the index back to prop while it is still being
        /// loaded.
        /// </summary>
        private bool setval = true;

        /// <summary>
        /// InitializeComponent runs first, so the controls exist when Translator.TranslateForm
        /// processes the form. No handler that writes to prop fires before prop is assigned,
        /// because InitializeComponent sets no Checked or SelectedIndex values.
        /// </summary>
        public FixtureForm(FixtureEvent evt, FixtureProp prop)
        {
            InitializeComponent();
            Translator.TranslateForm(this, true);
            this.evt = evt;
            this.prop = prop;
        }

        /// <summary>
        /// Holding Ctrl turns this command into DeleteFixture. Otherwise it builds one fixture from
        /// the whole selection and replaces the selected entities with it.
        /// </summary>
        [Command("UserFixture")]
        public static void UserFixture()
        {
            // The Ctrl test comes before any selection prompt, so the delete path runs its own
            // selection rather than reusing one from here.
            if (CoreAPI.IsControlDown())
            {
                DeleteFixture();
                return;
            }

            var all = BevAPI.SelectEntitites(LTF.SelectObjects, null, false);
            // An empty selection returns at once without redrawing the view.
            if (all.Count > 0)
            {
                // The whole selection goes to Create as one list, and the result replaces all of
                // those entities together.
                var fix = EntityFixture.Create(all);
                // The selected source entities are removed and the fixture added only when
                // Create returns one.
                if (fix is object)
                {
                    BevAPI.Viewport.RemoveRange(all);
                    BevAPI.Viewport.Add(fix, false);
                }

                // Runs after every non-empty selection, whether or not a fixture was created.
                BevAPI.Invalidate();
            }
        }

        /// <summary>
        /// Removes only EntityFixture instances from the selection and leaves other entities in
        /// place. The selection is cleared and the view redrawn even when nothing was removed.
        /// </summary>
        [Command("DeleteFixture")]
        public static void DeleteFixture()
        {
            var all = BevAPI.SelectEntitites(LTF.SelectObjects, null, false);
            var remove = new List<Entity>();

            // Matches are gathered into a separate list first, so the viewport changes in one
            // RemoveRange call after the scan.
            foreach (var e in all)
            {
                // The is test also matches any type derived from EntityFixture.
                if (e is EntityFixture)
                    remove.Add(e);
            }

            BevAPI.Viewport.RemoveRange(remove);
            BevAPI.ClearSelection();
            BevAPI.Invalidate();
        }

        /// <summary>
        /// Runs the grid fixture event. If it left polylines to move, the main form is closed with
        /// the "Send" response so the caller can pick them up.
        /// </summary>
        [Command("Fixture")]
        public static void Fixture()
        {
            // The same LTF.Grid value names both the active command and the event that is built
            // next.
            BevAPI.SetCommand(LTF.Grid);
            var evt = new FixtureEvent(LTF.Grid);
            evt.Run();

            // Checked only after Run returns. A null list and an empty list both mean there is
            // nothing to send, so the main form stays open.
            if (BevAPI.MainForm.PolysToMove is object &&
                BevAPI.MainForm.PolysToMove.Count > 0)
            {
                // Response is assigned before Close so that it is already set when the main form
                // closes.
                BevAPI.MainForm.Response = "Send";
                BevAPI.MainForm.Close();
            }
        }

        /// <summary>
        /// Toggles between calculating positions (mode 0) and resetting them (mode 1). Sending with
        /// button2 is enabled only while calculated positions exist.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            if (mode == 0)
            {
                // If Calculate throws, mode stays 0 and the button text and button2 are left
                // unchanged, because those lines come after the call.
                evt.Calculate();
                button1.Text = LTF.Positions;
                mode = 1;
                button2.Enabled = true;
            }
            else
            {
                // The view is reset to Left before the event is reset, matching the view set when
                // the form first opens in mode 0.
                BevAPI.Viewport.SetView(devDept.Eyeshot.viewType.Left, true, true);
                mode = 0;
                evt.Reset();
                button1.Text = LTF.Calculate;
                button2.Enabled = false;
            }
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
            // Does not change mode, so after sending, the form stays in the positions state and
            // button1 still performs a reset.
            evt.ToDorrotra();
        }

        private void button3_Click(object sender, System.EventArgs e)
        {
            // Closing neither resets evt nor changes mode.
            Close();
        }

        /// <summary>
        /// A fixed help key for this form, the same in both modes.
        /// </summary>
        public string HelpID => "Grid_Fixture_File";

        /// <summary>
        /// Loads prop into the controls. setval guards only the Slots handler. The CheckedChanged
        /// handlers still run here, but they write back the same values they were given.
        /// </summary>
        private void FixtureForm_Shown(object sender, System.EventArgs e)
        {
            setval = false;
            ToolDiameter.Value = prop.ToolDiameter;
            Thickness.Value = prop.Thickness;
            HoldersX.Value = prop.HoldersX;
            HoldersY.Value = prop.HoldersY;
            CutoutX.Value = prop.CutoutOffX;
            CutoutY.Value = prop.CutoutOffY;
            UseCutouts.Checked = prop.CutoutUse;
            InternalDX.Value = prop.InternalEdgeX;
            InternalDY.Value = prop.InternalEdgeY;
            InternalHeight.Value = prop.InternalHeight;
            ExternalDX.Value = prop.ExternalEdgeX;
            ExternalDY.Value = prop.ExternalEdgeY;
            ExternalHeight.Value = prop.ExternalHeight;
            ExternalGap.Value = prop.ExternalGap;
            InternalGap.Value = prop.InternalGap;
            ExternalClamp.Checked = prop.ExternalClamp;
            InternalClamp.Checked = prop.InternalClamp;
            BaseX.Value = prop.BaseOffX;
            BaseY.Value = prop.BaseOffY;
            // The combo index is cast straight from SlotMode. The item order (none, rows, columns)
            // must match the enum order, and the images in Slots_SelectedIndexChanged follow the
            // same order.
            Slots.SelectedIndex = (int)prop.Slots;
            SlotLength.Value = prop.SlotLength;
            SlotGap.Value = prop.SlotGap;
            setval = true;
            // CheckedChanged fires only when a value actually changes. A flag loaded as false
            // leaves its handler unrun, so the enabled states are set here explicitly.
            ExternalGap.Enabled = ExternalClamp.Checked;
            InternalGap.Enabled = InternalClamp.Checked;
            InternalDX.Enabled = !InternalClamp.Checked;
            InternalDY.Enabled = !InternalClamp.Checked;
            // In mode 0 the viewport is also switched to the Left view, the same view button1
            // restores on reset. In mode 1 the view is left as it is.
            if (mode == 0)
            {
                button1.Text = LTF.Calculate;
                BevAPI.Viewport.SetView(devDept.Eyeshot.viewType.Left, true, true);
            }
            else
            {
                button1.Text = LTF.Positions;
                button2.Enabled = true;
            }
        }

        private void ToolDiameter_Validated(object sender, System.EventArgs e)
        {
            // The edit is configured with ValueUnit Millimeter, EditUnit Millimeter and USEditUnit
            // Inch. prop receives Value as the control reports it, and no conversion is done here.
            // The other two-decimal edits are set up the same way.
            prop.ToolDiameter = ToolDiameter.Value;
        }

        private void Thickness_Validated(object sender, System.EventArgs e)
        {
            prop.Thickness = Thickness.Value;
        }

        /// <summary>
        /// IntValue is used because the holder count edits have zero decimal places. The same
        /// applies to SlotLength.
        /// </summary>
        private void HoldersX_Validated(object sender, System.EventArgs e)
        {
            prop.HoldersX = HoldersX.IntValue;
        }

        private void HoldersY_Validated(object sender, System.EventArgs e)
        {
            prop.HoldersY = HoldersY.IntValue;
        }

        /// <summary>
        /// Keeps the cutout picture in step with the check box. Clicking pictureBox3 toggles the
        /// box and so comes through here as well.
        /// </summary>
        private void UseCutouts_CheckedChanged(object sender, System.EventArgs e)
        {
            // Also runs when FixtureForm_Shown assigns a CutoutUse that differs from the current
            // check state, so the picture then matches the loaded value.
            if (UseCutouts.Checked)
                pictureBox3.Image = Glyphs.FixtureCutouts;
            else
                pictureBox3.Image = Glyphs.FixtureCutoutsNone;
            prop.CutoutUse = UseCutouts.Checked;
        }

        private void CutoutX_Validated(object sender, System.EventArgs e)
        {
            prop.CutoutOffX = CutoutX.Value;
        }

        private void CutoutY_Validated(object sender, System.EventArgs e)
        {
            prop.CutoutOffY = CutoutY.Value;
        }

        private void InternalDX_Validated(object sender, System.EventArgs e)
        {
            prop.InternalEdgeX = InternalDX.Value;
        }

        private void InternalDY_Validated(object sender, System.EventArgs e)
        {
            prop.InternalEdgeY = InternalDY.Value;
        }

        private void InternalHeight_Validated(object sender, System.EventArgs e)
        {
            prop.InternalHeight = InternalHeight.Value;
        }

        private void BaseX_Validated(object sender, System.EventArgs e)
        {
            prop.BaseOffX = BaseX.Value;
        }

        private void BaseY_Validated(object sender, System.EventArgs e)
        {
            prop.BaseOffY = BaseY.Value;
        }

        private void Slots_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Any other index, such as -1 when nothing is selected, leaves the picture as it was.
            if (Slots.SelectedIndex == 0)
                pictureBox2.Image = Glyphs.FixtureNone;
            else if (Slots.SelectedIndex == 1)
                pictureBox2.Image = Glyphs.FixtureRows;
            else if (Slots.SelectedIndex == 2)
                pictureBox2.Image = Glyphs.FixtureColumns;

            // Skipped during loading so that the transient index changes do not overwrite
            // prop.Slots.
            if (setval)
                prop.Slots = (SlotMode)Slots.SelectedIndex;
        }

        private void SlotLength_Validated(object sender, System.EventArgs e)
        {
            prop.SlotLength = SlotLength.IntValue;
        }

        private void SlotGap_Validated(object sender, System.EventArgs e)
        {
            prop.SlotGap = SlotGap.Value;
        }

        private void ExternalDX_Validated(object sender, System.EventArgs e)
        {
            prop.ExternalEdgeX = ExternalDX.Value;
        }

        private void ExternalDY_Validated(object sender, System.EventArgs e)
        {
            prop.ExternalEdgeY = ExternalDY.Value;
        }

        private void ExternalHeight_Validated(object sender, System.EventArgs e)
        {
            prop.ExternalHeight = ExternalHeight.Value;
        }

        private void pictureBox2_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Clicking the picture cycles the selection 0→1→2→0. The modulus 3 must equal the
            // number of Slots items.
            Slots.SelectedIndex = (Slots.SelectedIndex + 1) % 3;
        }

        private void pictureBox3_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Setting Checked raises UseCutouts_CheckedChanged, which updates both the picture and
            // prop.CutoutUse.
            UseCutouts.Checked = !UseCutouts.Checked;
        }

        private void InternalGap_Validated(object sender, System.EventArgs e)
        {
            prop.InternalGap = InternalGap.Value;
        }

        private void ExternalGap_Validated(object sender, System.EventArgs e)
        {
            prop.ExternalGap = ExternalGap.Value;
        }

        /// <summary>
        /// Gap and edge sizes exclude each other for the internal holder. With the clamp on, only
        /// the gap is editable; with it off, only DX and DY are editable.
        /// </summary>
        private void InternalClamp_CheckedChanged(object sender, System.EventArgs e)
        {
            if (InternalClamp.Checked)
                pictureBox4.Image = Glyphs.FixtureInternalClamp;
            else
                pictureBox4.Image = Glyphs.FixtureInternal;

            // prop is written before the enabled states change, so the stored flag matches the box
            // even if the later lines are edited.
            prop.InternalClamp = InternalClamp.Checked;

            InternalGap.Enabled = InternalClamp.Checked;
            InternalDX.Enabled = !InternalClamp.Checked;
            InternalDY.Enabled = !InternalClamp.Checked;
        }

        /// <summary>
        /// Only the gap depends on the external clamp. The external DX and DY fields stay editable
        /// either way.
        /// </summary>
        private void ExternalClamp_CheckedChanged(object sender, System.EventArgs e)
        {
            if (ExternalClamp.Checked)
                pictureBox1.Image = Glyphs.FixtureExternalClamp;
            else
                pictureBox1.Image = Glyphs.FixtureExternal;

            // Like the internal clamp, the flag is copied to prop every time the box changes,
            // including while FixtureForm_Shown loads it.
            prop.ExternalClamp = ExternalClamp.Checked;

            ExternalGap.Enabled = ExternalClamp.Checked;
        }

        /// <summary>
        /// components is released only when disposing is true and it exists, and base.Dispose runs
        /// in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components is object))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Positions, sizes and captions come from the form's resource file through ApplyResources,
        /// including the three Slots item strings in index order. The code here sets numeric
        /// formats, units and minimums and attaches every handler. Holder counts and SlotLength use
        /// 0 decimal places and no unit, so their handlers read IntValue. The other edits use 2
        /// decimals in millimetres and 3 in inches, and every edit has MinValue 0. MinValueEnabled
        /// is set only on the internal and external size, height and gap edits. The form is a fixed
        /// dialog without minimize, maximize, icon or taskbar entry, and Shown is wired to
        /// FixtureForm_Shown.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FixtureForm));
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.HoldersY = new DALVEREX.DORROTRA.UniEdit();
            this.Thickness = new DALVEREX.DORROTRA.UniEdit();
            this.HoldersX = new DALVEREX.DORROTRA.UniEdit();
            this.ToolDiameter = new DALVEREX.DORROTRA.UniEdit();
            this.UseMachineToolDiameter = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.SlotGap = new DALVEREX.DORROTRA.UniEdit();
            this.Slots = new System.Windows.Forms.ComboBox();
            this.SlotLength = new DALVEREX.DORROTRA.UniEdit();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.InternalClamp = new System.Windows.Forms.CheckBox();
            this.InternalGap = new DALVEREX.DORROTRA.UniEdit();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.InternalHeight = new DALVEREX.DORROTRA.UniEdit();
            this.InternalDY = new DALVEREX.DORROTRA.UniEdit();
            this.InternalDX = new DALVEREX.DORROTRA.UniEdit();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.BaseY = new DALVEREX.DORROTRA.UniEdit();
            this.BaseX = new DALVEREX.DORROTRA.UniEdit();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.UseCutouts = new System.Windows.Forms.CheckBox();
            this.CutoutY = new DALVEREX.DORROTRA.UniEdit();
            this.CutoutX = new DALVEREX.DORROTRA.UniEdit();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.ExternalClamp = new System.Windows.Forms.CheckBox();
            this.ExternalGap = new DALVEREX.DORROTRA.UniEdit();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.ExternalHeight = new DALVEREX.DORROTRA.UniEdit();
            this.ExternalDY = new DALVEREX.DORROTRA.UniEdit();
            this.ExternalDX = new DALVEREX.DORROTRA.UniEdit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
            this.groupBox7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.groupBox5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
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
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.HoldersY);
            this.groupBox1.Controls.Add(this.Thickness);
            this.groupBox1.Controls.Add(this.HoldersX);
            this.groupBox1.Controls.Add(this.ToolDiameter);
            this.groupBox1.Controls.Add(this.UseMachineToolDiameter);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // HoldersY
            // 
            this.HoldersY.DecimalPlaces = 0;
            this.HoldersY.EditValue = 0D;
            this.HoldersY.FixedDecimals = true;
            resources.ApplyResources(this.HoldersY, "HoldersY");
            this.HoldersY.MinValue = 0D;
            this.HoldersY.Name = "HoldersY";
            this.HoldersY.TextBackColor = System.Drawing.SystemColors.Window;
            this.HoldersY.USDecimalPlaces = 0;
            this.HoldersY.Validated += new System.EventHandler(this.HoldersY_Validated);
            // 
            // Thickness
            // 
            this.Thickness.DecimalPlaces = 2;
            this.Thickness.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Thickness.EditValue = 0D;
            this.Thickness.FixedDecimals = true;
            resources.ApplyResources(this.Thickness, "Thickness");
            this.Thickness.MinValue = 0D;
            this.Thickness.Name = "Thickness";
            this.Thickness.TextBackColor = System.Drawing.SystemColors.Window;
            this.Thickness.USDecimalPlaces = 3;
            this.Thickness.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.Thickness.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Thickness.Validated += new System.EventHandler(this.Thickness_Validated);
            // 
            // HoldersX
            // 
            this.HoldersX.DecimalPlaces = 0;
            this.HoldersX.EditValue = 0D;
            this.HoldersX.FixedDecimals = true;
            resources.ApplyResources(this.HoldersX, "HoldersX");
            this.HoldersX.MinValue = 0D;
            this.HoldersX.Name = "HoldersX";
            this.HoldersX.TextBackColor = System.Drawing.SystemColors.Window;
            this.HoldersX.USDecimalPlaces = 0;
            this.HoldersX.Validated += new System.EventHandler(this.HoldersX_Validated);
            // 
            // ToolDiameter
            // 
            this.ToolDiameter.DecimalPlaces = 2;
            this.ToolDiameter.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ToolDiameter.EditValue = 0D;
            this.ToolDiameter.FixedDecimals = true;
            resources.ApplyResources(this.ToolDiameter, "ToolDiameter");
            this.ToolDiameter.MinValue = 0D;
            this.ToolDiameter.Name = "ToolDiameter";
            this.ToolDiameter.TextBackColor = System.Drawing.SystemColors.Window;
            this.ToolDiameter.USDecimalPlaces = 3;
            this.ToolDiameter.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.ToolDiameter.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ToolDiameter.Validated += new System.EventHandler(this.ToolDiameter_Validated);
            // 
            // UseMachineToolDiameter
            // 
            resources.ApplyResources(this.UseMachineToolDiameter, "UseMachineToolDiameter");
            this.UseMachineToolDiameter.Name = "UseMachineToolDiameter";
            this.UseMachineToolDiameter.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.pictureBox2);
            this.groupBox2.Controls.Add(this.SlotGap);
            this.groupBox2.Controls.Add(this.Slots);
            this.groupBox2.Controls.Add(this.SlotLength);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            this.pictureBox2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox2_MouseDown);
            // 
            // SlotGap
            // 
            this.SlotGap.DecimalPlaces = 2;
            this.SlotGap.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.SlotGap.EditValue = 0D;
            this.SlotGap.FixedDecimals = true;
            resources.ApplyResources(this.SlotGap, "SlotGap");
            this.SlotGap.MinValue = 0D;
            this.SlotGap.Name = "SlotGap";
            this.SlotGap.TextBackColor = System.Drawing.SystemColors.Window;
            this.SlotGap.USDecimalPlaces = 3;
            this.SlotGap.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.SlotGap.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.SlotGap.Validated += new System.EventHandler(this.SlotGap_Validated);
            // 
            // Slots
            // 
            this.Slots.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Slots.FormattingEnabled = true;
            this.Slots.Items.AddRange(new object[] {
            resources.GetString("Slots.Items"),
            resources.GetString("Slots.Items1"),
            resources.GetString("Slots.Items2")});
            resources.ApplyResources(this.Slots, "Slots");
            this.Slots.Name = "Slots";
            this.Slots.SelectedIndexChanged += new System.EventHandler(this.Slots_SelectedIndexChanged);
            // 
            // SlotLength
            // 
            this.SlotLength.DecimalPlaces = 0;
            this.SlotLength.EditValue = 0D;
            this.SlotLength.FixedDecimals = true;
            resources.ApplyResources(this.SlotLength, "SlotLength");
            this.SlotLength.MinValue = 0D;
            this.SlotLength.Name = "SlotLength";
            this.SlotLength.TextBackColor = System.Drawing.SystemColors.Window;
            this.SlotLength.USDecimalPlaces = 0;
            this.SlotLength.Validated += new System.EventHandler(this.SlotLength_Validated);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.InternalClamp);
            this.groupBox3.Controls.Add(this.InternalGap);
            this.groupBox3.Controls.Add(this.pictureBox4);
            this.groupBox3.Controls.Add(this.InternalHeight);
            this.groupBox3.Controls.Add(this.InternalDY);
            this.groupBox3.Controls.Add(this.InternalDX);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // InternalClamp
            // 
            resources.ApplyResources(this.InternalClamp, "InternalClamp");
            this.InternalClamp.Name = "InternalClamp";
            this.InternalClamp.UseVisualStyleBackColor = true;
            this.InternalClamp.CheckedChanged += new System.EventHandler(this.InternalClamp_CheckedChanged);
            // 
            // InternalGap
            // 
            this.InternalGap.DecimalPlaces = 2;
            this.InternalGap.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.InternalGap.EditValue = 0D;
            this.InternalGap.FixedDecimals = true;
            resources.ApplyResources(this.InternalGap, "InternalGap");
            this.InternalGap.MinValue = 0D;
            this.InternalGap.MinValueEnabled = true;
            this.InternalGap.Name = "InternalGap";
            this.InternalGap.TextBackColor = System.Drawing.SystemColors.Window;
            this.InternalGap.USDecimalPlaces = 3;
            this.InternalGap.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.InternalGap.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.InternalGap.Validated += new System.EventHandler(this.InternalGap_Validated);
            // 
            // pictureBox4
            // 
            resources.ApplyResources(this.pictureBox4, "pictureBox4");
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.TabStop = false;
            // 
            // InternalHeight
            // 
            this.InternalHeight.DecimalPlaces = 2;
            this.InternalHeight.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.InternalHeight.EditValue = 0D;
            this.InternalHeight.FixedDecimals = true;
            resources.ApplyResources(this.InternalHeight, "InternalHeight");
            this.InternalHeight.MinValue = 0D;
            this.InternalHeight.MinValueEnabled = true;
            this.InternalHeight.Name = "InternalHeight";
            this.InternalHeight.TextBackColor = System.Drawing.SystemColors.Window;
            this.InternalHeight.USDecimalPlaces = 3;
            this.InternalHeight.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.InternalHeight.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.InternalHeight.Validated += new System.EventHandler(this.InternalHeight_Validated);
            // 
            // InternalDY
            // 
            this.InternalDY.DecimalPlaces = 2;
            this.InternalDY.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.InternalDY.EditValue = 0D;
            this.InternalDY.FixedDecimals = true;
            resources.ApplyResources(this.InternalDY, "InternalDY");
            this.InternalDY.MinValue = 0D;
            this.InternalDY.MinValueEnabled = true;
            this.InternalDY.Name = "InternalDY";
            this.InternalDY.TextBackColor = System.Drawing.SystemColors.Window;
            this.InternalDY.USDecimalPlaces = 3;
            this.InternalDY.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.InternalDY.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.InternalDY.Validated += new System.EventHandler(this.InternalDY_Validated);
            // 
            // InternalDX
            // 
            this.InternalDX.DecimalPlaces = 2;
            this.InternalDX.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.InternalDX.EditValue = 0D;
            this.InternalDX.FixedDecimals = true;
            resources.ApplyResources(this.InternalDX, "InternalDX");
            this.InternalDX.MinValue = 0D;
            this.InternalDX.MinValueEnabled = true;
            this.InternalDX.Name = "InternalDX";
            this.InternalDX.TextBackColor = System.Drawing.SystemColors.Window;
            this.InternalDX.USDecimalPlaces = 3;
            this.InternalDX.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.InternalDX.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.InternalDX.Validated += new System.EventHandler(this.InternalDX_Validated);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.pictureBox5);
            this.groupBox4.Controls.Add(this.BaseY);
            this.groupBox4.Controls.Add(this.BaseX);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // pictureBox5
            // 
            resources.ApplyResources(this.pictureBox5, "pictureBox5");
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.TabStop = false;
            // 
            // BaseY
            // 
            this.BaseY.DecimalPlaces = 2;
            this.BaseY.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.BaseY.EditValue = 0D;
            this.BaseY.FixedDecimals = true;
            resources.ApplyResources(this.BaseY, "BaseY");
            this.BaseY.MinValue = 0D;
            this.BaseY.Name = "BaseY";
            this.BaseY.TextBackColor = System.Drawing.SystemColors.Window;
            this.BaseY.USDecimalPlaces = 3;
            this.BaseY.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.BaseY.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.BaseY.Validated += new System.EventHandler(this.BaseY_Validated);
            // 
            // BaseX
            // 
            this.BaseX.DecimalPlaces = 2;
            this.BaseX.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.BaseX.EditValue = 0D;
            this.BaseX.FixedDecimals = true;
            resources.ApplyResources(this.BaseX, "BaseX");
            this.BaseX.MinValue = 0D;
            this.BaseX.Name = "BaseX";
            this.BaseX.TextBackColor = System.Drawing.SystemColors.Window;
            this.BaseX.USDecimalPlaces = 3;
            this.BaseX.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.BaseX.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.BaseX.Validated += new System.EventHandler(this.BaseX_Validated);
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.pictureBox3);
            this.groupBox7.Controls.Add(this.UseCutouts);
            this.groupBox7.Controls.Add(this.CutoutY);
            this.groupBox7.Controls.Add(this.CutoutX);
            resources.ApplyResources(this.groupBox7, "groupBox7");
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.TabStop = false;
            // 
            // pictureBox3
            // 
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            this.pictureBox3.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox3_MouseDown);
            // 
            // UseCutouts
            // 
            resources.ApplyResources(this.UseCutouts, "UseCutouts");
            this.UseCutouts.Name = "UseCutouts";
            this.UseCutouts.UseVisualStyleBackColor = true;
            this.UseCutouts.CheckedChanged += new System.EventHandler(this.UseCutouts_CheckedChanged);
            // 
            // CutoutY
            // 
            this.CutoutY.DecimalPlaces = 2;
            this.CutoutY.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.CutoutY.EditValue = 0D;
            this.CutoutY.FixedDecimals = true;
            resources.ApplyResources(this.CutoutY, "CutoutY");
            this.CutoutY.MinValue = 0D;
            this.CutoutY.Name = "CutoutY";
            this.CutoutY.TextBackColor = System.Drawing.SystemColors.Window;
            this.CutoutY.USDecimalPlaces = 3;
            this.CutoutY.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.CutoutY.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.CutoutY.Validated += new System.EventHandler(this.CutoutY_Validated);
            // 
            // CutoutX
            // 
            this.CutoutX.DecimalPlaces = 2;
            this.CutoutX.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.CutoutX.EditValue = 0D;
            this.CutoutX.FixedDecimals = true;
            resources.ApplyResources(this.CutoutX, "CutoutX");
            this.CutoutX.MinValue = 0D;
            this.CutoutX.Name = "CutoutX";
            this.CutoutX.TextBackColor = System.Drawing.SystemColors.Window;
            this.CutoutX.USDecimalPlaces = 3;
            this.CutoutX.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.CutoutX.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.CutoutX.Validated += new System.EventHandler(this.CutoutX_Validated);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.ExternalClamp);
            this.groupBox5.Controls.Add(this.ExternalGap);
            this.groupBox5.Controls.Add(this.pictureBox1);
            this.groupBox5.Controls.Add(this.ExternalHeight);
            this.groupBox5.Controls.Add(this.ExternalDY);
            this.groupBox5.Controls.Add(this.ExternalDX);
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // ExternalClamp
            // 
            resources.ApplyResources(this.ExternalClamp, "ExternalClamp");
            this.ExternalClamp.Name = "ExternalClamp";
            this.ExternalClamp.UseVisualStyleBackColor = true;
            this.ExternalClamp.CheckedChanged += new System.EventHandler(this.ExternalClamp_CheckedChanged);
            // 
            // ExternalGap
            // 
            this.ExternalGap.DecimalPlaces = 2;
            this.ExternalGap.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ExternalGap.EditValue = 0D;
            this.ExternalGap.FixedDecimals = true;
            resources.ApplyResources(this.ExternalGap, "ExternalGap");
            this.ExternalGap.MinValue = 0D;
            this.ExternalGap.MinValueEnabled = true;
            this.ExternalGap.Name = "ExternalGap";
            this.ExternalGap.TextBackColor = System.Drawing.SystemColors.Window;
            this.ExternalGap.USDecimalPlaces = 3;
            this.ExternalGap.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.ExternalGap.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ExternalGap.Validated += new System.EventHandler(this.ExternalGap_Validated);
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // ExternalHeight
            // 
            this.ExternalHeight.DecimalPlaces = 2;
            this.ExternalHeight.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ExternalHeight.EditValue = 0D;
            this.ExternalHeight.FixedDecimals = true;
            resources.ApplyResources(this.ExternalHeight, "ExternalHeight");
            this.ExternalHeight.MinValue = 0D;
            this.ExternalHeight.MinValueEnabled = true;
            this.ExternalHeight.Name = "ExternalHeight";
            this.ExternalHeight.TextBackColor = System.Drawing.SystemColors.Window;
            this.ExternalHeight.USDecimalPlaces = 3;
            this.ExternalHeight.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.ExternalHeight.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ExternalHeight.Validated += new System.EventHandler(this.ExternalHeight_Validated);
            // 
            // ExternalDY
            // 
            this.ExternalDY.DecimalPlaces = 2;
            this.ExternalDY.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ExternalDY.EditValue = 0D;
            this.ExternalDY.FixedDecimals = true;
            resources.ApplyResources(this.ExternalDY, "ExternalDY");
            this.ExternalDY.MinValue = 0D;
            this.ExternalDY.MinValueEnabled = true;
            this.ExternalDY.Name = "ExternalDY";
            this.ExternalDY.TextBackColor = System.Drawing.SystemColors.Window;
            this.ExternalDY.USDecimalPlaces = 3;
            this.ExternalDY.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.ExternalDY.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ExternalDY.Validated += new System.EventHandler(this.ExternalDY_Validated);
            // 
            // ExternalDX
            // 
            this.ExternalDX.DecimalPlaces = 2;
            this.ExternalDX.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ExternalDX.EditValue = 0D;
            this.ExternalDX.FixedDecimals = true;
            resources.ApplyResources(this.ExternalDX, "ExternalDX");
            this.ExternalDX.MinValue = 0D;
            this.ExternalDX.MinValueEnabled = true;
            this.ExternalDX.Name = "ExternalDX";
            this.ExternalDX.TextBackColor = System.Drawing.SystemColors.Window;
            this.ExternalDX.USDecimalPlaces = 3;
            this.ExternalDX.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.ExternalDX.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.ExternalDX.Validated += new System.EventHandler(this.ExternalDX_Validated);
            // 
            // FixtureForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox7);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FixtureForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.FixtureForm_Shown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            this.groupBox4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
