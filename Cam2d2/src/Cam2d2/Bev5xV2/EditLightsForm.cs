/*
 * Mirrors eight viewport lights and the ambient colour onto a grid of controls, then writes each
 * edit straight back and redraws. InitializeComponent wires every control to a handler. The Shown
 * handler first sets each light to stationary directional, then loads the controls. The
 * loadingChecks flag keeps that load from echoing back into the lights. Colour edits go through
 * GetColor one light at a time, using each button's BackColor as the stored colour. Direction
 * fields and check boxes share two bulk handlers that rewrite all eight lights from every control
 * at once.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2.Bev5xV2
{
  /// <summary>
  /// Edits the eight fixed viewport lights and the ambient colour. Every change is written straight
  /// to BevAPI.Viewport, with no apply or cancel step.
  /// </summary>
  public class EditLightsForm: Form
  {
    /// <summary>
    /// Released in Dispose when it is not null.
    /// </summary>
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Xn, Yn and Zn hold the X, Y and Z direction components of light n. Their Value is loaded in
    /// Shown and read back in X1_Validated.
    /// </summary>
    private UniEdit X1;
    /// <summary>
    /// checkBoxN mirrors LightN.Active. All eight share the checkBox1_CheckedChanged handler.
    /// </summary>
    private CheckBox checkBox1;
    private UniEdit Y1;
    private UniEdit Z1;
    /// <summary>
    /// buttonN's BackColor holds LightN's colour, and button9's holds the ambient colour. Each
    /// click handler seeds the picker from that colour, so the face is both display and storage.
    /// </summary>
    private Button button1;
    private Button button2;
    private UniEdit Z2;
    private UniEdit Y2;
    private CheckBox checkBox2;
    private UniEdit X2;
    private Button button3;
    private UniEdit Z3;
    private UniEdit Y3;
    private CheckBox checkBox3;
    private UniEdit X3;
    private Button button4;
    private UniEdit Z4;
    private UniEdit Y4;
    private CheckBox checkBox4;
    private UniEdit X4;
    private Button button5;
    private UniEdit Z5;
    private UniEdit Y5;
    private CheckBox checkBox5;
    private UniEdit X5;
    private Button button6;
    private UniEdit Z6;
    private UniEdit Y6;
    private CheckBox checkBox6;
    private UniEdit X6;
    private Button button7;
    private UniEdit Z7;
    private UniEdit Y7;
    private CheckBox checkBox7;
    private UniEdit X7;
    private Button button8;
    private UniEdit Z8;
    private UniEdit Y8;
    private CheckBox checkBox8;
    private UniEdit X8;
    private Button button9;
    /// <summary>
    /// True only while Shown assigns the check boxes. Setting Checked raises CheckedChanged, and
    /// without the guard the first assignment would write the old states of boxes 2 to 8 onto
    /// lights 2 to 8 before those boxes are loaded.
    /// </summary>
    private bool loadingChecks;

    /// <summary>
    /// Only builds the controls; no light values are read here.
    /// </summary>
    public EditLightsForm()
    {
      InitializeComponent();
    }

    /// <summary>
    /// This runs on Shown rather than in the constructor, so the controls are filled from the
    /// viewport as it is each time the dialog appears.
    /// </summary>
    private void EditLightsForm_Shown(object sender, EventArgs e)
    {
      // Every read and write in this handler goes through this one viewport reference.
      var viewport = BevAPI.Viewport;

      // Every light is forced to stationary directional before its values are read. Showing the
      // dialog therefore changes these two settings on the viewport even if the user edits
      // nothing.
      viewport.Light1.Stationary = true;
      viewport.Light1.Type = devDept.Graphics.lightType.Directional;
      viewport.Light2.Stationary = true;
      viewport.Light2.Type = devDept.Graphics.lightType.Directional;
      viewport.Light3.Stationary = true;
      viewport.Light3.Type = devDept.Graphics.lightType.Directional;
      viewport.Light4.Stationary = true;
      viewport.Light4.Type = devDept.Graphics.lightType.Directional;
      viewport.Light5.Stationary = true;
      viewport.Light5.Type = devDept.Graphics.lightType.Directional;
      viewport.Light6.Stationary = true;
      viewport.Light6.Type = devDept.Graphics.lightType.Directional;
      viewport.Light7.Stationary = true;
      viewport.Light7.Type = devDept.Graphics.lightType.Directional;
      viewport.Light8.Stationary = true;
      viewport.Light8.Type = devDept.Graphics.lightType.Directional;

      // initialize controls
      loadingChecks = true;
      // Only these eight assignments sit inside the guard. The direction and colour assignments
      // below run with the flag cleared.
      checkBox1.Checked = viewport.Light1.Active;
      checkBox2.Checked = viewport.Light2.Active;
      checkBox3.Checked = viewport.Light3.Active;
      checkBox4.Checked = viewport.Light4.Active;
      checkBox5.Checked = viewport.Light5.Active;
      checkBox6.Checked = viewport.Light6.Active;
      checkBox7.Checked = viewport.Light7.Active;
      checkBox8.Checked = viewport.Light8.Active;
      // Cleared right after the last box, so user clicks from here on reach the lights.
      loadingChecks = false;
      // Each of the 24 fields receives one component of its light's Direction. They are grouped by
      // axis, not by light.
      X1.Value = viewport.Light1.Direction.X;
      X2.Value = viewport.Light2.Direction.X;
      X3.Value = viewport.Light3.Direction.X;
      X4.Value = viewport.Light4.Direction.X;
      X5.Value = viewport.Light5.Direction.X;
      X6.Value = viewport.Light6.Direction.X;
      X7.Value = viewport.Light7.Direction.X;
      X8.Value = viewport.Light8.Direction.X;
      Y1.Value = viewport.Light1.Direction.Y;
      Y2.Value = viewport.Light2.Direction.Y;
      Y3.Value = viewport.Light3.Direction.Y;
      Y4.Value = viewport.Light4.Direction.Y;
      Y5.Value = viewport.Light5.Direction.Y;
      Y6.Value = viewport.Light6.Direction.Y;
      Y7.Value = viewport.Light7.Direction.Y;
      Y8.Value = viewport.Light8.Direction.Y;
      Z1.Value = viewport.Light1.Direction.Z;
      Z2.Value = viewport.Light2.Direction.Z;
      Z3.Value = viewport.Light3.Direction.Z;
      Z4.Value = viewport.Light4.Direction.Z;
      Z5.Value = viewport.Light5.Direction.Z;
      Z6.Value = viewport.Light6.Direction.Z;
      Z7.Value = viewport.Light7.Direction.Z;
      Z8.Value = viewport.Light8.Direction.Z;

      // Each colour button's face works as the swatch for its light. The click handlers read the
      // starting colour back from it, so these assignments must run before any button can be
      // clicked.
      button1.BackColor = viewport.Light1.Color;
      button2.BackColor = viewport.Light2.Color;
      button3.BackColor = viewport.Light3.Color;
      button4.BackColor = viewport.Light4.Color;
      button5.BackColor = viewport.Light5.Color;
      button6.BackColor = viewport.Light6.Color;
      button7.BackColor = viewport.Light7.Color;
      button8.BackColor = viewport.Light8.Color;
      button9.BackColor = viewport.AmbientLight;
    }

    /// <summary>
    /// Sets the ambient light colour. A cancelled picker reassigns the same colour and still
    /// triggers a redraw.
    /// </summary>
    private void button9_Click(object sender, EventArgs e)
    {
      // Seeding from the face means a cancelled picker hands back this same colour.
      var cc = GetColor(button9.BackColor);
      button9.BackColor = cc;
      // Written to the viewport before the redraw request, so the redraw uses the new ambient
      // colour.
      BevAPI.Viewport.AmbientLight = cc;
      BevAPI.Invalidate();
    }

    /// <summary>
    /// Opens a colour picker seeded with c. If the picker is cancelled, c is returned unchanged, so
    /// callers can assign the result without checking.
    /// </summary>
    private Color GetColor(Color c)
    {
      // A new dialog is created on each call, so it opens on c rather than on an earlier pick.
      var cd = new ColorDialog();
      cd.Color = c;
      // Only OK takes the picked colour; any other result returns c. For example, seeded with red
      // and then cancelled, red is returned.
      if (cd.ShowDialog() == DialogResult.OK)
        return cd.Color;

      // The caller then stores c again on its button and light, which leaves both unchanged.
      return c;
    }

    /// <summary>
    /// button1 through button8 all follow this pattern. Each one stores the picked colour on its
    /// own button and light only, then redraws.
    /// </summary>
    private void button1_Click(object sender, EventArgs e)
    {
      var cc = GetColor(button1.BackColor);
      button1.BackColor = cc;
      BevAPI.Viewport.Light1.Color = cc;
      BevAPI.Invalidate();
    }

    private void button2_Click(object sender, EventArgs e)
    {
      var cc = GetColor(button2.BackColor);
      button2.BackColor = cc;
      BevAPI.Viewport.Light2.Color = cc;
      BevAPI.Invalidate();
    }

    private void button3_Click(object sender, EventArgs e)
    {
      var cc = GetColor(button3.BackColor);
      button3.BackColor = cc;
      BevAPI.Viewport.Light3.Color = cc;
      BevAPI.Invalidate();
    }

    private void button4_Click(object sender, EventArgs e)
    {
      var cc = GetColor(button4.BackColor);
      button4.BackColor = cc;
      BevAPI.Viewport.Light4.Color = cc;
      BevAPI.Invalidate();
    }

    private void button5_Click(object sender, EventArgs e)
    {
      var cc = GetColor(button5.BackColor);
      button5.BackColor = cc;
      BevAPI.Viewport.Light5.Color = cc;
      BevAPI.Invalidate();
    }

    private void button6_Click(object sender, EventArgs e)
    {
      var cc = GetColor(button6.BackColor);
      button6.BackColor = cc;
      BevAPI.Viewport.Light6.Color = cc;
      BevAPI.Invalidate();
    }

    private void button7_Click(object sender, EventArgs e)
    {
      var cc = GetColor(button7.BackColor);
      button7.BackColor = cc;
      BevAPI.Viewport.Light7.Color = cc;
      BevAPI.Invalidate();
    }

    private void button8_Click(object sender, EventArgs e)
    {
      var cc = GetColor(button8.BackColor);
      button8.BackColor = cc;
      BevAPI.Viewport.Light8.Color = cc;
      BevAPI.Invalidate();
    }

    /// <summary>
    /// All 24 direction fields share this Validated handler, so committing any one field rewrites
    /// the direction of all eight lights from the current field values. A field that has not been
    /// validated still pushes whatever it shows. The order of the assignments does not matter
    /// because each one sets a single component.
    /// </summary>
    private void X1_Validated(object sender, EventArgs e)
    {
      // Example: the user types 1 into X3 and leaves the field. Light3.Direction.X becomes 1, and
      // the other 23 components are rewritten from their fields. They stay the same if those
      // fields still hold what Shown loaded.
      var viewport = BevAPI.Viewport;

      viewport.Light1.Direction.X = X1.Value;
      viewport.Light2.Direction.X = X2.Value;
      viewport.Light3.Direction.X = X3.Value;
      viewport.Light4.Direction.X = X4.Value;
      viewport.Light5.Direction.X = X5.Value;
      viewport.Light6.Direction.X = X6.Value;
      viewport.Light7.Direction.X = X7.Value;
      viewport.Light8.Direction.X = X8.Value;

      viewport.Light1.Direction.Y = Y1.Value;
      viewport.Light2.Direction.Y = Y2.Value;
      viewport.Light3.Direction.Y = Y3.Value;
      viewport.Light4.Direction.Y = Y4.Value;
      viewport.Light5.Direction.Y = Y5.Value;
      viewport.Light6.Direction.Y = Y6.Value;
      viewport.Light7.Direction.Y = Y7.Value;
      viewport.Light8.Direction.Y = Y8.Value;

      viewport.Light1.Direction.Z = Z1.Value;
      viewport.Light2.Direction.Z = Z2.Value;
      viewport.Light3.Direction.Z = Z3.Value;
      viewport.Light4.Direction.Z = Z4.Value;
      viewport.Light5.Direction.Z = Z5.Value;
      viewport.Light6.Direction.Z = Z6.Value;
      viewport.Light7.Direction.Z = Z7.Value;
      viewport.Light8.Direction.Z = Z8.Value;

      // Redraws through the viewport itself, while the colour handlers call BevAPI.Invalidate.
      viewport.Invalidate();
    }

    /// <summary>
    /// All eight check boxes are wired to this one handler, so toggling any box copies every box's
    /// state to its light, not just the one that changed.
    /// </summary>
    private void checkBox1_CheckedChanged(object sender, EventArgs e)
    {
      // Returns while Shown is loading the boxes, so a partly loaded set is never written to the
      // lights.
      if (loadingChecks)
        return;

      var viewport = BevAPI.Viewport;

      // Example: unticking box 5 writes false to Light5 and rewrites lights 1 to 4 and 6 to 8 from
      // their current ticks. Those usually equal what they already were.
      viewport.Light1.Active = checkBox1.Checked;
      viewport.Light2.Active = checkBox2.Checked;
      viewport.Light3.Active = checkBox3.Checked;
      viewport.Light4.Active = checkBox4.Checked;
      viewport.Light5.Active = checkBox5.Checked;
      viewport.Light6.Active = checkBox6.Checked;
      viewport.Light7.Active = checkBox7.Checked;
      viewport.Light8.Active = checkBox8.Checked;
      // One redraw covers all eight changes.
      viewport.Invalidate();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      // components is never assigned in the code shown, so the null check keeps disposal from
      // throwing.
      if (disposing && components != null)
      {
        // Runs only on an explicit dispose, not when called from a finalizer.
        components.Dispose();
      }
      // Always called, so the form's own window and control resources are released whatever
      // disposing is.
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// This method is required for Windows Form Designer support.
    /// Do not change the method contents inside the source code editor. The Forms designer might
    /// not be able to load this method if it was changed manually.
    /// </summary>
    private void InitializeComponent()
    {
      this.checkBox1 = new System.Windows.Forms.CheckBox();
      this.button1 = new System.Windows.Forms.Button();
      this.button2 = new System.Windows.Forms.Button();
      this.checkBox2 = new System.Windows.Forms.CheckBox();
      this.button3 = new System.Windows.Forms.Button();
      this.checkBox3 = new System.Windows.Forms.CheckBox();
      this.button4 = new System.Windows.Forms.Button();
      this.checkBox4 = new System.Windows.Forms.CheckBox();
      this.button5 = new System.Windows.Forms.Button();
      this.checkBox5 = new System.Windows.Forms.CheckBox();
      this.button6 = new System.Windows.Forms.Button();
      this.checkBox6 = new System.Windows.Forms.CheckBox();
      this.button7 = new System.Windows.Forms.Button();
      this.checkBox7 = new System.Windows.Forms.CheckBox();
      this.button8 = new System.Windows.Forms.Button();
      this.checkBox8 = new System.Windows.Forms.CheckBox();
      this.button9 = new System.Windows.Forms.Button();
      this.Z1 = new DALVEREX.DORROTRA.UniEdit();
      this.Y1 = new DALVEREX.DORROTRA.UniEdit();
      this.X1 = new DALVEREX.DORROTRA.UniEdit();
      this.Z2 = new DALVEREX.DORROTRA.UniEdit();
      this.Y2 = new DALVEREX.DORROTRA.UniEdit();
      this.X2 = new DALVEREX.DORROTRA.UniEdit();
      this.Z3 = new DALVEREX.DORROTRA.UniEdit();
      this.Y3 = new DALVEREX.DORROTRA.UniEdit();
      this.X3 = new DALVEREX.DORROTRA.UniEdit();
      this.Z4 = new DALVEREX.DORROTRA.UniEdit();
      this.Y4 = new DALVEREX.DORROTRA.UniEdit();
      this.X4 = new DALVEREX.DORROTRA.UniEdit();
      this.Z5 = new DALVEREX.DORROTRA.UniEdit();
      this.Y5 = new DALVEREX.DORROTRA.UniEdit();
      this.X5 = new DALVEREX.DORROTRA.UniEdit();
      this.Z6 = new DALVEREX.DORROTRA.UniEdit();
      this.Y6 = new DALVEREX.DORROTRA.UniEdit();
      this.X6 = new DALVEREX.DORROTRA.UniEdit();
      this.Z7 = new DALVEREX.DORROTRA.UniEdit();
      this.Y7 = new DALVEREX.DORROTRA.UniEdit();
      this.X7 = new DALVEREX.DORROTRA.UniEdit();
      this.Z8 = new DALVEREX.DORROTRA.UniEdit();
      this.Y8 = new DALVEREX.DORROTRA.UniEdit();
      this.X8 = new DALVEREX.DORROTRA.UniEdit();
      this.SuspendLayout();
      // 
      // checkBox1
      // 
      this.checkBox1.AutoSize = true;
      this.checkBox1.Location = new System.Drawing.Point(13, 13);
      this.checkBox1.Name = ad.ajm.dkw();
      this.checkBox1.Size = new System.Drawing.Size(38, 17);
      this.checkBox1.TabIndex = 1;
      this.checkBox1.Text = ad.ajm.jop();
      this.checkBox1.UseVisualStyleBackColor = true;
      this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
      // 
      // button1
      // 
      this.button1.Location = new System.Drawing.Point(175, 9);
      this.button1.Name = ad.ajm.dlc();
      this.button1.Size = new System.Drawing.Size(75, 22);
      this.button1.TabIndex = 4;
      this.button1.Text = ad.ajm.fui();
      this.button1.UseVisualStyleBackColor = true;
      this.button1.Click += new System.EventHandler(this.button1_Click);
      // 
      // button2
      // 
      this.button2.Location = new System.Drawing.Point(175, 37);
      this.button2.Name = ad.ajm.dky();
      this.button2.Size = new System.Drawing.Size(75, 22);
      this.button2.TabIndex = 9;
      this.button2.Text = ad.ajm.fui();
      this.button2.UseVisualStyleBackColor = true;
      this.button2.Click += new System.EventHandler(this.button2_Click);
      // 
      // checkBox2
      // 
      this.checkBox2.AutoSize = true;
      this.checkBox2.Location = new System.Drawing.Point(13, 41);
      this.checkBox2.Name = ad.ajm.dkv();
      this.checkBox2.Size = new System.Drawing.Size(38, 17);
      this.checkBox2.TabIndex = 6;
      this.checkBox2.Text = ad.ajm.joq();
      this.checkBox2.UseVisualStyleBackColor = true;
      this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
      // 
      // button3
      // 
      this.button3.Location = new System.Drawing.Point(175, 65);
      this.button3.Name = ad.ajm.dku();
      this.button3.Size = new System.Drawing.Size(75, 22);
      this.button3.TabIndex = 14;
      this.button3.Text = ad.ajm.fui();
      this.button3.UseVisualStyleBackColor = true;
      this.button3.Click += new System.EventHandler(this.button3_Click);
      // 
      // checkBox3
      // 
      this.checkBox3.AutoSize = true;
      this.checkBox3.Location = new System.Drawing.Point(13, 69);
      this.checkBox3.Name = ad.ajm.fbc();
      this.checkBox3.Size = new System.Drawing.Size(38, 17);
      this.checkBox3.TabIndex = 11;
      this.checkBox3.Text = ad.ajm.jor();
      this.checkBox3.UseVisualStyleBackColor = true;
      this.checkBox3.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
      // 
      // button4
      // 
      this.button4.Location = new System.Drawing.Point(175, 93);
      this.button4.Name = ad.ajm.dkt();
      this.button4.Size = new System.Drawing.Size(75, 22);
      this.button4.TabIndex = 19;
      this.button4.Text = ad.ajm.fui();
      this.button4.UseVisualStyleBackColor = true;
      this.button4.Click += new System.EventHandler(this.button4_Click);
      // 
      // checkBox4
      // 
      this.checkBox4.AutoSize = true;
      this.checkBox4.Location = new System.Drawing.Point(13, 97);
      this.checkBox4.Name = ad.ajm.fzt();
      this.checkBox4.Size = new System.Drawing.Size(38, 17);
      this.checkBox4.TabIndex = 16;
      this.checkBox4.Text = ad.ajm.jos();
      this.checkBox4.UseVisualStyleBackColor = true;
      this.checkBox4.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
      // 
      // button5
      // 
      this.button5.Location = new System.Drawing.Point(175, 121);
      this.button5.Name = ad.ajm.dti();
      this.button5.Size = new System.Drawing.Size(75, 22);
      this.button5.TabIndex = 24;
      this.button5.Text = ad.ajm.fui();
      this.button5.UseVisualStyleBackColor = true;
      this.button5.Click += new System.EventHandler(this.button5_Click);
      // 
      // checkBox5
      // 
      this.checkBox5.AutoSize = true;
      this.checkBox5.Location = new System.Drawing.Point(13, 125);
      this.checkBox5.Name = ad.ajm.fzr();
      this.checkBox5.Size = new System.Drawing.Size(38, 17);
      this.checkBox5.TabIndex = 21;
      this.checkBox5.Text = ad.ajm.jot();
      this.checkBox5.UseVisualStyleBackColor = true;
      this.checkBox5.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
      // 
      // button6
      // 
      this.button6.Location = new System.Drawing.Point(175, 149);
      this.button6.Name = ad.ajm.dks();
      this.button6.Size = new System.Drawing.Size(75, 22);
      this.button6.TabIndex = 29;
      this.button6.Text = ad.ajm.fui();
      this.button6.UseVisualStyleBackColor = true;
      this.button6.Click += new System.EventHandler(this.button6_Click);
      // 
      // checkBox6
      // 
      this.checkBox6.AutoSize = true;
      this.checkBox6.Location = new System.Drawing.Point(13, 153);
      this.checkBox6.Name = ad.ajm.hyi();
      this.checkBox6.Size = new System.Drawing.Size(38, 17);
      this.checkBox6.TabIndex = 26;
      this.checkBox6.Text = ad.ajm.jou();
      this.checkBox6.UseVisualStyleBackColor = true;
      this.checkBox6.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
      // 
      // button7
      // 
      this.button7.Location = new System.Drawing.Point(175, 177);
      this.button7.Name = ad.ajm.flm();
      this.button7.Size = new System.Drawing.Size(75, 22);
      this.button7.TabIndex = 34;
      this.button7.Text = ad.ajm.fui();
      this.button7.UseVisualStyleBackColor = true;
      this.button7.Click += new System.EventHandler(this.button7_Click);
      // 
      // checkBox7
      // 
      this.checkBox7.AutoSize = true;
      this.checkBox7.Location = new System.Drawing.Point(13, 181);
      this.checkBox7.Name = ad.ajm.hgk();
      this.checkBox7.Size = new System.Drawing.Size(38, 17);
      this.checkBox7.TabIndex = 31;
      this.checkBox7.Text = ad.ajm.jov();
      this.checkBox7.UseVisualStyleBackColor = true;
      this.checkBox7.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
      // 
      // button8
      // 
      this.button8.Location = new System.Drawing.Point(175, 205);
      this.button8.Name = ad.ajm.fyr();
      this.button8.Size = new System.Drawing.Size(75, 22);
      this.button8.TabIndex = 39;
      this.button8.Text = ad.ajm.fui();
      this.button8.UseVisualStyleBackColor = true;
      this.button8.Click += new System.EventHandler(this.button8_Click);
      // 
      // checkBox8
      // 
      this.checkBox8.AutoSize = true;
      this.checkBox8.Location = new System.Drawing.Point(13, 209);
      this.checkBox8.Name = ad.ajm.izz();
      this.checkBox8.Size = new System.Drawing.Size(38, 17);
      this.checkBox8.TabIndex = 36;
      this.checkBox8.Text = ad.ajm.jow();
      this.checkBox8.UseVisualStyleBackColor = true;
      this.checkBox8.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
      // 
      // button9
      // 
      this.button9.Location = new System.Drawing.Point(175, 233);
      this.button9.Name = ad.ajm.dxw();
      this.button9.Size = new System.Drawing.Size(75, 22);
      this.button9.TabIndex = 40;
      this.button9.Text = ad.ajm.jox();
      this.button9.UseVisualStyleBackColor = true;
      this.button9.Click += new System.EventHandler(this.button9_Click);
      // 
      // Z1
      // 
      this.Z1.EditValue = 0D;
      this.Z1.Location = new System.Drawing.Point(135, -6);
      this.Z1.Name = ad.ajm.gbs();
      this.Z1.Size = new System.Drawing.Size(33, 36);
      this.Z1.TabIndex = 3;
      this.Z1.TextBackColor = System.Drawing.SystemColors.Window;
      this.Z1.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // Y1
      // 
      this.Y1.EditValue = 0D;
      this.Y1.Location = new System.Drawing.Point(96, -6);
      this.Y1.Name = ad.ajm.joy();
      this.Y1.Size = new System.Drawing.Size(33, 36);
      this.Y1.TabIndex = 2;
      this.Y1.TextBackColor = System.Drawing.SystemColors.Window;
      this.Y1.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // X1
      // 
      this.X1.EditValue = 0D;
      this.X1.Location = new System.Drawing.Point(57, -6);
      this.X1.Name = ad.ajm.joz();
      this.X1.Size = new System.Drawing.Size(33, 36);
      this.X1.TabIndex = 0;
      this.X1.TextBackColor = System.Drawing.SystemColors.Window;
      this.X1.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // Z2
      // 
      this.Z2.EditValue = 0D;
      this.Z2.Location = new System.Drawing.Point(135, 22);
      this.Z2.Name = ad.ajm.gbr();
      this.Z2.Size = new System.Drawing.Size(33, 36);
      this.Z2.TabIndex = 8;
      this.Z2.TextBackColor = System.Drawing.SystemColors.Window;
      this.Z2.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // Y2
      // 
      this.Y2.EditValue = 0D;
      this.Y2.Location = new System.Drawing.Point(96, 22);
      this.Y2.Name = ad.ajm.jpa();
      this.Y2.Size = new System.Drawing.Size(33, 36);
      this.Y2.TabIndex = 7;
      this.Y2.TextBackColor = System.Drawing.SystemColors.Window;
      this.Y2.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // X2
      // 
      this.X2.EditValue = 0D;
      this.X2.Location = new System.Drawing.Point(57, 22);
      this.X2.Name = ad.ajm.jpb();
      this.X2.Size = new System.Drawing.Size(33, 36);
      this.X2.TabIndex = 5;
      this.X2.TextBackColor = System.Drawing.SystemColors.Window;
      this.X2.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // Z3
      // 
      this.Z3.EditValue = 0D;
      this.Z3.Location = new System.Drawing.Point(135, 50);
      this.Z3.Name = ad.ajm.jpc();
      this.Z3.Size = new System.Drawing.Size(33, 36);
      this.Z3.TabIndex = 13;
      this.Z3.TextBackColor = System.Drawing.SystemColors.Window;
      this.Z3.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // Y3
      // 
      this.Y3.EditValue = 0D;
      this.Y3.Location = new System.Drawing.Point(96, 50);
      this.Y3.Name = ad.ajm.jpd();
      this.Y3.Size = new System.Drawing.Size(33, 36);
      this.Y3.TabIndex = 12;
      this.Y3.TextBackColor = System.Drawing.SystemColors.Window;
      this.Y3.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // X3
      // 
      this.X3.EditValue = 0D;
      this.X3.Location = new System.Drawing.Point(57, 50);
      this.X3.Name = ad.ajm.jpe();
      this.X3.Size = new System.Drawing.Size(33, 36);
      this.X3.TabIndex = 10;
      this.X3.TextBackColor = System.Drawing.SystemColors.Window;
      this.X3.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // Z4
      // 
      this.Z4.EditValue = 0D;
      this.Z4.Location = new System.Drawing.Point(135, 78);
      this.Z4.Name = ad.ajm.jpf();
      this.Z4.Size = new System.Drawing.Size(33, 36);
      this.Z4.TabIndex = 18;
      this.Z4.TextBackColor = System.Drawing.SystemColors.Window;
      this.Z4.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // Y4
      // 
      this.Y4.EditValue = 0D;
      this.Y4.Location = new System.Drawing.Point(96, 78);
      this.Y4.Name = ad.ajm.jpg();
      this.Y4.Size = new System.Drawing.Size(33, 36);
      this.Y4.TabIndex = 17;
      this.Y4.TextBackColor = System.Drawing.SystemColors.Window;
      this.Y4.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // X4
      // 
      this.X4.EditValue = 0D;
      this.X4.Location = new System.Drawing.Point(57, 78);
      this.X4.Name = ad.ajm.jph();
      this.X4.Size = new System.Drawing.Size(33, 36);
      this.X4.TabIndex = 15;
      this.X4.TextBackColor = System.Drawing.SystemColors.Window;
      this.X4.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // Z5
      // 
      this.Z5.EditValue = 0D;
      this.Z5.Location = new System.Drawing.Point(135, 106);
      this.Z5.Name = ad.ajm.jpi();
      this.Z5.Size = new System.Drawing.Size(33, 36);
      this.Z5.TabIndex = 23;
      this.Z5.TextBackColor = System.Drawing.SystemColors.Window;
      this.Z5.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // Y5
      // 
      this.Y5.EditValue = 0D;
      this.Y5.Location = new System.Drawing.Point(96, 106);
      this.Y5.Name = ad.ajm.jpj();
      this.Y5.Size = new System.Drawing.Size(33, 36);
      this.Y5.TabIndex = 22;
      this.Y5.TextBackColor = System.Drawing.SystemColors.Window;
      this.Y5.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // X5
      // 
      this.X5.EditValue = 0D;
      this.X5.Location = new System.Drawing.Point(57, 106);
      this.X5.Name = ad.ajm.jpk();
      this.X5.Size = new System.Drawing.Size(33, 36);
      this.X5.TabIndex = 20;
      this.X5.TextBackColor = System.Drawing.SystemColors.Window;
      this.X5.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // Z6
      // 
      this.Z6.EditValue = 0D;
      this.Z6.Location = new System.Drawing.Point(135, 134);
      this.Z6.Name = ad.ajm.jpl();
      this.Z6.Size = new System.Drawing.Size(33, 36);
      this.Z6.TabIndex = 28;
      this.Z6.TextBackColor = System.Drawing.SystemColors.Window;
      this.Z6.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // Y6
      // 
      this.Y6.EditValue = 0D;
      this.Y6.Location = new System.Drawing.Point(96, 134);
      this.Y6.Name = ad.ajm.jpm();
      this.Y6.Size = new System.Drawing.Size(33, 36);
      this.Y6.TabIndex = 27;
      this.Y6.TextBackColor = System.Drawing.SystemColors.Window;
      this.Y6.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // X6
      // 
      this.X6.EditValue = 0D;
      this.X6.Location = new System.Drawing.Point(57, 134);
      this.X6.Name = ad.ajm.jpn();
      this.X6.Size = new System.Drawing.Size(33, 36);
      this.X6.TabIndex = 25;
      this.X6.TextBackColor = System.Drawing.SystemColors.Window;
      this.X6.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // Z7
      // 
      this.Z7.EditValue = 0D;
      this.Z7.Location = new System.Drawing.Point(135, 162);
      this.Z7.Name = ad.ajm.jpo();
      this.Z7.Size = new System.Drawing.Size(33, 36);
      this.Z7.TabIndex = 33;
      this.Z7.TextBackColor = System.Drawing.SystemColors.Window;
      this.Z7.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // Y7
      // 
      this.Y7.EditValue = 0D;
      this.Y7.Location = new System.Drawing.Point(96, 162);
      this.Y7.Name = ad.ajm.jpp();
      this.Y7.Size = new System.Drawing.Size(33, 36);
      this.Y7.TabIndex = 32;
      this.Y7.TextBackColor = System.Drawing.SystemColors.Window;
      this.Y7.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // X7
      // 
      this.X7.EditValue = 0D;
      this.X7.Location = new System.Drawing.Point(57, 162);
      this.X7.Name = ad.ajm.jpq();
      this.X7.Size = new System.Drawing.Size(33, 36);
      this.X7.TabIndex = 30;
      this.X7.TextBackColor = System.Drawing.SystemColors.Window;
      this.X7.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // Z8
      // 
      this.Z8.EditValue = 0D;
      this.Z8.Location = new System.Drawing.Point(135, 190);
      this.Z8.Name = ad.ajm.jpr();
      this.Z8.Size = new System.Drawing.Size(33, 36);
      this.Z8.TabIndex = 38;
      this.Z8.TextBackColor = System.Drawing.SystemColors.Window;
      this.Z8.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // Y8
      // 
      this.Y8.EditValue = 0D;
      this.Y8.Location = new System.Drawing.Point(96, 190);
      this.Y8.Name = ad.ajm.jps();
      this.Y8.Size = new System.Drawing.Size(33, 36);
      this.Y8.TabIndex = 37;
      this.Y8.TextBackColor = System.Drawing.SystemColors.Window;
      this.Y8.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // X8
      // 
      this.X8.EditValue = 0D;
      this.X8.Location = new System.Drawing.Point(57, 190);
      this.X8.Name = ad.ajm.jpt();
      this.X8.Size = new System.Drawing.Size(33, 36);
      this.X8.TabIndex = 35;
      this.X8.TextBackColor = System.Drawing.SystemColors.Window;
      this.X8.Validated += new System.EventHandler(this.X1_Validated);
      // 
      // EditLightsForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(258, 263);
      this.Controls.Add(this.button9);
      this.Controls.Add(this.Z1);
      this.Controls.Add(this.Y1);
      this.Controls.Add(this.X1);
      this.Controls.Add(this.Z2);
      this.Controls.Add(this.Y2);
      this.Controls.Add(this.X2);
      this.Controls.Add(this.Z3);
      this.Controls.Add(this.Y3);
      this.Controls.Add(this.X3);
      this.Controls.Add(this.Z4);
      this.Controls.Add(this.Y4);
      this.Controls.Add(this.X4);
      this.Controls.Add(this.Z5);
      this.Controls.Add(this.Y5);
      this.Controls.Add(this.X5);
      this.Controls.Add(this.Z6);
      this.Controls.Add(this.Y6);
      this.Controls.Add(this.X6);
      this.Controls.Add(this.Z7);
      this.Controls.Add(this.Y7);
      this.Controls.Add(this.X7);
      this.Controls.Add(this.button8);
      this.Controls.Add(this.Z8);
      this.Controls.Add(this.Y8);
      this.Controls.Add(this.checkBox8);
      this.Controls.Add(this.X8);
      this.Controls.Add(this.button7);
      this.Controls.Add(this.checkBox7);
      this.Controls.Add(this.button6);
      this.Controls.Add(this.checkBox6);
      this.Controls.Add(this.button5);
      this.Controls.Add(this.checkBox5);
      this.Controls.Add(this.button4);
      this.Controls.Add(this.checkBox4);
      this.Controls.Add(this.button3);
      this.Controls.Add(this.checkBox3);
      this.Controls.Add(this.button2);
      this.Controls.Add(this.checkBox2);
      this.Controls.Add(this.button1);
      this.Controls.Add(this.checkBox1);
      this.Name = ad.ajm.jpu();
      this.Text = ad.ajm.jpu();
      this.Shown += new System.EventHandler(this.EditLightsForm_Shown);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

  }
}
