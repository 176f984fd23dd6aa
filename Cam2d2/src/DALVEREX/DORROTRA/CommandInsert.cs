/*
 * Implements several drawing commands: inserting a block through a dialog plus on-screen
 * placement, setting the drawing limits, license configuration, and purging unused layers and
 * blocks. For insertion, Execute fetches the drawing and shows the form. The Shown handler fills
 * the block list and restores the last settings from drw.Variables. button2_Click then settles
 * rootblock, either as a new block loaded from a file or as an existing named block. After the
 * dialog closes, Execute loops: each pass builds an EntityInsert, edits its attributes, applies
 * the fixed transforms, asks for any on-screen values and adds the entity. Purging repeats
 * mark-and-erase passes until a pass removes nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using DALVEREX.Genamo;
using Turtle;

namespace DALVEREX.DORROTRA
{
public class CommandInsert : System.Windows.Forms.Form, IUserCommand
{
	/// <summary>
	/// Set by Execute before ShowDialog; the Shown and button handlers read it, so the form only
	/// works when shown from Execute.
	/// </summary>
	Drawing drw;
	/// <summary>
	/// Path picked with button1; null means an existing block is inserted. Cleared at the start of
	/// Execute and whenever the list selection changes.
	/// </summary>
	string insertfile;
	/// <summary>
	/// Block to insert, assigned by button2_Click just before it closes the dialog with OK; Execute
	/// relies on it being set on that path.
	/// </summary>
	LinkListNode<BlockDefinition> rootblock;
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.ComboBox comboBox1;
	private System.Windows.Forms.Button button1;
    #region Vars
    private Label PathLabel;
	private GroupBox groupBox1;
	private UniEdit YPos;
	private CheckBox checkBox1;
	private UniEdit XPos;
	private GroupBox groupBox2;
	private UniEdit YScale;
	private CheckBox checkBox2;
	private UniEdit XScale;
	private GroupBox groupBox3;
	private CheckBox checkBox3;
	private UniEdit uniEdit5;
	private Button button2;
	private Button button3;
	private OpenFileDialog openFileDialog1;
	private CheckBox checkBox4;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.PictureBox pictureBox1;
    #endregion

    public CommandInsert()
	{
		this.InitializeComponent();
		// Runs after InitializeComponent because the controls must exist before they can be
		// translated.
		Translator.TranslateForm(this, true);
	}


	public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey) {
		name = LTF.InsertBlock;
		unique_id = ad.ajm.xgu();
		shortkey = new ShortCutEx(ad.ajm.jax());
	}

	public void Execute()
	{
		drw = CoreAPI.GetDrawingOrExcept();
		CoreAPI.UnselectAll();

		insertfile = null;
		PathLabel.Text = null;
		// Counts entities actually added; checked after the loop to decide whether a block loaded
		// from file should be erased again.
		int inserted_count = 0;

		if(ShowDialog() == DialogResult.OK) {
			bool cancel = false;
			// The choices are stored in drw.Variables so that CommandInsert_Shown restores them
			// the next time the dialog opens.
			drw.Variables.CommandInsertBlockName = comboBox1.Text;

			drw.Variables.CommandInsertFlags = InsertFlags.None;
			if(checkBox1.Checked) drw.Variables.CommandInsertFlags |= InsertFlags.OnScreenPosition;
			if(checkBox2.Checked) drw.Variables.CommandInsertFlags |= InsertFlags.OnScreenScale;
			if(checkBox3.Checked) drw.Variables.CommandInsertFlags |= InsertFlags.OnScreenAngle;
			if(checkBox4.Checked) drw.Variables.CommandInsertFlags |= InsertFlags.Explode;

			drw.Variables.CommandInsertPos = new Point2d(XPos.Value, YPos.Value);
			drw.Variables.CommandInsertScale = new Point2d(XScale.Value, YScale.Value);
			drw.Variables.CommandInsertAng = uniEdit5.Value;

			// Each pass inserts one copy. The loop ends when a prompt is cancelled, or after the
			// first pass when no on-screen option is checked.
			while(!cancel)
			{
				// Created at the origin with unit scale and no rotation; every placement below is
				// applied as a transform of this entity.
				EntityInsert entity = new EntityInsert(rootblock, Point2d.Origo, 0.0, 1.0, 1.0 );

				// Copies of the block definition's attribute entities, so editing them leaves the
				// definition unchanged.
				IList<IAttribute> att_gather = new List<IAttribute>();
				foreach(var basic_entity in rootblock.Data.Entities) {
					if(basic_entity is IAttribute)
						att_gather.Add( basic_entity.Copy() as IAttribute );
				}

				for(int i = 0; i < att_gather.Count; i++) {
					// Each copy takes the entity's current value for its key, with the
					// definition's value passed as the fallback.
					att_gather[i].Value = entity.GetBlkAttribute( att_gather[i].Key, att_gather[i].Value );
				}
				if(att_gather.Count > 0) {
					CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
					// Cancelling the attribute form sets cancel; continue then jumps to the loop
					// test, which exits.
					if(EditAttributesForm.Show((List<IAttribute>)att_gather) == false) {
						cancel = true;
						continue;
					}


					//Replace entity attributes with new ones
					foreach(var att in att_gather) {
						// An attribute missing from the entity reads as null, so every edited
						// value, an empty one too, is written back.
						if(entity.GetBlkAttribute( att.Key, null ) != att.Value)
							entity.SetBlkAttribute( att.Key, att.Value );
					}
				}

				// Fixed values from the dialog are composed for every option not taken on screen,
				// in the sequence scaling, rotation, translation.
				Matrix2d trans = new Matrix2d();
				if(checkBox2.Checked == false) trans *= Matrix2d.CreateScaling(XScale.Value, YScale.Value);
				if(checkBox3.Checked == false) trans *= Matrix2d.CreateRotation(uniEdit5.Value);
				if(checkBox1.Checked == false) trans *= Matrix2d.CreateTranslation(XPos.Value, YPos.Value);
				entity.Transform( trans );

				Point2d pos;
				// With on-screen position, the entity is still at the origin (plus any fixed scale
				// and rotation), so translating by the picked point places it there.
				if(checkBox1.Checked) {
					InputInsertBlock input = new InputInsertBlock(entity);

					InputResult r = input.Activate();
					// Any result other than OK aborts here, while the scale and rotation prompts
					// abort only on Cancel.
					if(r != InputResult.OK) {
						cancel = true;
						continue;
					}
					pos = input.SelectedPoint;
					entity.Transform(Matrix2d.CreateTranslation(pos.x, pos.y));
				}
				else {
					// The fixed position was already applied through trans; pos serves only as the
					// base point for on-screen scaling and rotation.
					pos = new Point2d(XPos.Value, YPos.Value);
				}

				double qx = 1.0;
				double qy = 1.0;
				if(checkBox2.Checked) {
					// Scales about pos, starting from 1.0, so the base point stays where it was
					// placed.
					InputScale input = new InputScale(pos, entity, 1.0);
					InputResult r = input.Activate();
					if(r == InputResult.Cancel) {
						cancel = true;
						continue;
					}
					qx = input.XScale;
					qy = input.YScale;
					entity.Transform(Matrix2d.CreateScaling(qx, qy, pos));
				}

				double rot = 0.0;
				if(checkBox3.Checked) {
					// Rotates about pos, starting from an angle of 0.
					InputRotate input = new InputRotate(LTF.SpecifyAngle, pos, entity, 0.0);
					InputResult r = input.Activate();
					if(r == InputResult.Cancel) {
						cancel = true;
						continue;
					}

					rot = input.SelectedAngle;
					entity.Transform(Matrix2d.CreateRotation(rot, pos));
				}

				// The returned node is needed to select exactly this entity when the explode
				// option is set.
				LinkListNode<Entity> final_loc = CoreAPI.AddEntity(drw, entity);
				if(checkBox4.Checked) {	// Explode = true
					// Clearing the selection first ensures the invoked command acts on the new
					// entity alone.
					CoreAPI.UnselectAll();
					final_loc.Data.Selected = true;

					CoreAPI.InvokeUserCommand(ad.ajm.kux(), true);
				}

				inserted_count++;
				// Example: with position on screen and scale and angle fixed, the user keeps
				// placing copies until cancelling a position prompt.
				if(!checkBox1.Checked && !checkBox2.Checked && !checkBox3.Checked)
					break;

			}

			// When a block was loaded from a file but no copy was placed (for example, Escape at
			// the first position prompt), the block created by button2_Click is erased again.
			if(inserted_count <= 0 && insertfile != null) {
				drw.EraseBlock(rootblock);
			}
		}
	}

	/// <summary>
	/// Derives a block name from the file name through GenerateBlockName and shows the folder. The
	/// preview is cleared because the file is not loaded until button2_Click.
	/// </summary>
	private void button1_Click(object sender, System.EventArgs e)
	{
		string filename;
		if(CoreAPI.SelectOpenFileName(out filename, true, false, null, null) == true) {
			PathLabel.Text = CoreUtil.AppendPathSlash(Path.GetDirectoryName(filename));
			string name = Path.GetFileNameWithoutExtension(filename);
			string genname = CoreAPI.GenerateBlockName(drw, name);
			insertfile = filename;
            pictureBox1.Image = null;
			comboBox1.Text = genname;
		}
    }

	private void button2_Click(object sender, System.EventArgs e)
	{
		string name = comboBox1.Text;
		// ValidateObjectName may rewrite name through ref; on failure the dialog stays open with
		// the list focused.
		if(CoreUtil.ValidateObjectName(ref name) == false) {
			MessageBox.Show(LTF.NotPossible);
			comboBox1.Focus();
			return;
		}

		if(insertfile != null) // Insert from file?
		{
			// A file always becomes a new block, so an existing name is refused rather than
			// reused.
			if(drw.BlockByName(name) != null) {
				MessageBox.Show(LTF.NameAlreadyExists);
				comboBox1.Focus();
				return;
			}

			//Insert the input file as a block (deleted later if insert doesnt succeed)
			BlockDefinition block = new BlockDefinition(name);
			// The block is added first so that LoadDrawing can fill it through rootblock.
			rootblock = drw.AddBlock(block);
			Extents2d ext = new Extents2d();
			Point2d origo;
			DIGFileIO.LoadDrawing(new FileStream(insertfile, FileMode.Open, FileAccess.Read), drw, rootblock, ref ext, out origo, false);

			// Moves the entities so the file's origin becomes the block's base point. Example:
			// origo (100,50) moves an entity at (110,60) to (10,10).
			if(origo.x != 0.0 || origo.y != 0.0) {
				Matrix2d t = Matrix2d.CreateTranslation(-origo.x, -origo.y);
				foreach(Entity ent in block.Entities) {
					ent.Transform(t);
				}
			}


			// Setting DialogResult closes the modal form and makes ShowDialog in Execute return
			// OK.
			DialogResult = DialogResult.OK;
			return;
		}

		// Only this path trims the text before looking up the block.
		string bn = comboBox1.Text.Trim();
		LinkListNode<BlockDefinition> blockdef = drw.BlockByName(bn);
		if(blockdef == null)
		{
			MessageBox.Show("Block " + bn + " " + LTF.doesNotExist);
			return;
		}

		rootblock = blockdef;
		// Anonymous blocks are refused here and are also left out of the list in
		// CommandInsert_Shown.
		if(rootblock.Data.Anonymous) {
			MessageBox.Show(ad.ajm.xgv());
			return;
		}

		DialogResult = DialogResult.OK;
	}
	/// <summary>
	/// Rejects values whose magnitude is below 1e-6 and cancels validation so focus stays in the
	/// box; in InitializeComponent only XScale's Validating event is wired here.
	/// </summary>
	private void ValidateScale(object sender, System.ComponentModel.CancelEventArgs e) 
	{
		if(Math.Abs((sender as UniEdit).Value) < 0.000001) {
			MessageBox.Show(LTF.InvalidValue);
			e.Cancel = true;
		}
	}

	private void button3_Click(object sender, System.EventArgs e)
	{
		this.DialogResult = DialogResult.Cancel;
	}

	/// <summary>
	/// Runs on every ShowDialog and rebuilds the list from the drawing's current, non-anonymous
	/// blocks.
	/// </summary>
	private void CommandInsert_Shown(object sender, System.EventArgs e)
	{
		// show installed blocks
		this.comboBox1.Items.Clear();
		foreach(BlockDefinition def in drw.Blocks) {
			if(!def.Anonymous) {
				this.comboBox1.Items.Add(def.Name);
			}
		}
		this.comboBox1.Text = drw.Variables.CommandInsertBlockName;
		// A stored name whose block was erased or renamed is blanked so it is not offered.
		if(drw.BlockByName(comboBox1.Text) == null) // combobox text might not be valid anymore
			comboBox1.Text = "";

		checkBox1.Checked = (drw.Variables.CommandInsertFlags & InsertFlags.OnScreenPosition) != 0;
		checkBox2.Checked = (drw.Variables.CommandInsertFlags & InsertFlags.OnScreenScale) != 0;
		checkBox3.Checked = (drw.Variables.CommandInsertFlags & InsertFlags.OnScreenAngle) != 0;
		checkBox4.Checked = (drw.Variables.CommandInsertFlags & InsertFlags.Explode) != 0;

		XPos.Value = drw.Variables.CommandInsertPos.x;
		YPos.Value = drw.Variables.CommandInsertPos.y;

		XScale.Value = drw.Variables.CommandInsertScale.x;
		YScale.Value = drw.Variables.CommandInsertScale.y;

		uniEdit5.Value = drw.Variables.CommandInsertAng;
	}

	private void CommandInsert_Load(object sender, System.EventArgs e)
	{

	}

	/// <summary>
	/// Picking a listed block drops any earlier file choice, so button2_Click takes the
	/// existing-block path.
	/// </summary>
	private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
	{
		insertfile = null;

        string bn = comboBox1.Text;
        LinkListNode<BlockDefinition> blockdef = drw.BlockByName(bn);

        if(blockdef != null) {
            PictureGDIPlus pic = new PictureGDIPlus(pictureBox1.Width, pictureBox1.Height);
            using(PainterGDIPlus p = new PainterGDIPlus(pic)) {
                ImageDumper2 dumper = new ImageDumper2();
                Extents2d blockextents = new Extents2d();
                // The union of all entity extents, so the preview frames the whole block.
                foreach(Entity e2 in blockdef.Data.Entities.ToList()) {
                    blockextents.Append(e2.Extents);
                }
                // Renders into an image the size of pictureBox1; the image is shown only after the
                // painter is disposed.
                dumper.CreateImage(drw, p, blockdef.Data.Entities.ToList(), blockextents, 3, System.Drawing.Color.Black, true, true, true);
            }
            pictureBox1.Image = pic.Image;
            return;
        }

        pictureBox1.Image = null;
    }

	protected override void Dispose(bool disposing)
	{
		if(disposing && components != null) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}
	
	private void InitializeComponent()
	{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommandInsert));
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.PathLabel = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.YPos = new DALVEREX.DORROTRA.UniEdit();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.XPos = new DALVEREX.DORROTRA.UniEdit();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.YScale = new DALVEREX.DORROTRA.UniEdit();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.XScale = new DALVEREX.DORROTRA.UniEdit();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.uniEdit5 = new DALVEREX.DORROTRA.UniEdit();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.checkBox4 = new System.Windows.Forms.CheckBox();
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Sorted = true;
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // PathLabel
            // 
            resources.ApplyResources(this.PathLabel, "PathLabel");
            this.PathLabel.Name = "PathLabel";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.YPos);
            this.groupBox1.Controls.Add(this.checkBox1);
            this.groupBox1.Controls.Add(this.XPos);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // YPos
            // 
            this.YPos.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
            this.YPos.DefaultColor = System.Drawing.Color.Blue;
            this.YPos.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.YPos.EditValue = 0D;
            resources.ApplyResources(this.YPos, "YPos");
            this.YPos.Name = "YPos";
            this.YPos.TextBackColor = System.Drawing.SystemColors.Window;
            this.YPos.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.YPos.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Checked = true;
            this.checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // XPos
            // 
            this.XPos.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
            this.XPos.DefaultColor = System.Drawing.Color.Blue;
            this.XPos.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.XPos.EditValue = 0D;
            resources.ApplyResources(this.XPos, "XPos");
            this.XPos.Name = "XPos";
            this.XPos.TextBackColor = System.Drawing.SystemColors.Window;
            this.XPos.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.XPos.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.YScale);
            this.groupBox2.Controls.Add(this.checkBox2);
            this.groupBox2.Controls.Add(this.XScale);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // YScale
            // 
            this.YScale.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
            this.YScale.DefaultColor = System.Drawing.Color.Blue;
            this.YScale.EditValue = 1D;
            resources.ApplyResources(this.YScale, "YScale");
            this.YScale.Name = "YScale";
            this.YScale.TextBackColor = System.Drawing.SystemColors.Window;
            this.YScale.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.YScale.Value = 1D;
            // 
            // checkBox2
            // 
            resources.ApplyResources(this.checkBox2, "checkBox2");
            this.checkBox2.Checked = true;
            this.checkBox2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.UseVisualStyleBackColor = true;
            // 
            // XScale
            // 
            this.XScale.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
            this.XScale.DefaultColor = System.Drawing.Color.Blue;
            this.XScale.EditValue = 1D;
            resources.ApplyResources(this.XScale, "XScale");
            this.XScale.Name = "XScale";
            this.XScale.TextBackColor = System.Drawing.SystemColors.Window;
            this.XScale.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.XScale.Value = 1D;
            this.XScale.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateScale);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.checkBox3);
            this.groupBox3.Controls.Add(this.uniEdit5);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // checkBox3
            // 
            resources.ApplyResources(this.checkBox3, "checkBox3");
            this.checkBox3.Checked = true;
            this.checkBox3.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.UseVisualStyleBackColor = true;
            // 
            // uniEdit5
            // 
            this.uniEdit5.DecimalMode = DALVEREX.DORROTRA.DecimalMode.AngularUnits;
            this.uniEdit5.DefaultColor = System.Drawing.Color.Blue;
            this.uniEdit5.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultAngularUnits;
            this.uniEdit5.EditValue = 0D;
            resources.ApplyResources(this.uniEdit5, "uniEdit5");
            this.uniEdit5.Name = "uniEdit5";
            this.uniEdit5.TextBackColor = System.Drawing.SystemColors.Window;
            this.uniEdit5.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.uniEdit5.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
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
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // checkBox4
            // 
            resources.ApplyResources(this.checkBox4, "checkBox4");
            this.checkBox4.Name = "checkBox4";
            this.checkBox4.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.Image = global::DALVEREX.DORROTRA.AppMenu.quickmenu_open;
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // CommandInsert
            // 
            this.AcceptButton = this.button2;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button3;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.checkBox4);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.PathLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.comboBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommandInsert";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.CommandInsert_Load);
            this.Shown += new System.EventHandler(this.CommandInsert_Shown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

	}
    }

/// <summary>
/// Point input that previews the insert at the cursor while its position is picked.
/// </summary>
class InputInsertBlock : InputPoint
{
	EntityInsert insert;

	public InputInsertBlock(EntityInsert ins) : base(null, GetPointFlags.None, null) {
		insert = ins;
	}
	override protected void OnPaintTempGraphics(XORDrawer s) {
		Painter p = s.GetPainter();
		// The entity sits relative to the origin, so translating by the tracking point draws it
		// where a click would place it.
		using (new DirectSketch(p, Matrix2d.CreateTranslation(s.TrackingPoint.x, s.TrackingPoint.y))) {
			insert.DirectDraw(p, CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
		}
		// The base class still draws its own temporary graphics after the preview.
		base.OnPaintTempGraphics( s );
	}
}

/// <summary>
/// Stores a rectangle picked on screen as the drawing limits.
/// </summary>
class CommandLimits : IUserCommand
{
	public static string UniqueId = ad.ajm.xhc();

	public void GetCommandInfo( out string name, out string unique_id, ref ShortCutEx shortkey ) {
		name = LTF.Limits;
		unique_id = UniqueId;
	}

	public void Execute()
	{
		Drawing drw = CoreAPI.GetDrawingOrExcept();

		Point2d p1;
		// Any result other than OK leaves the limits unchanged.
		if(CoreAPI.GetPoint(out p1, null, LTF.SpecifyPoint, null, null, GetPointFlags.SetLastPoint) != InputResult.OK) return;
		Point2d p2;
		if(CoreAPI.GetCorner(out p2, p1, LTF.SpecifyOppositeCorner, null) != InputResult.OK) return;

		// Normalises the corners to minimum and maximum. Example: p1 (5,8) and p2 (2,10) give
		// limit1 (2,8) and limit2 (5,10).
		Point2d limit1 = new Point2d(Math.Min(p1.x, p2.x), Math.Min(p1.y, p2.y));
		Point2d limit2 = new Point2d(Math.Max(p1.x, p2.x), Math.Max(p1.y, p2.y));
		drw.Variables.Limit1 = limit1;
		drw.Variables.Limit2 = limit2;
		CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
	}
}

class CommandPassword : IUserCommand
{
	public void GetCommandInfo( out string name, out string unique_id, ref ShortCutEx shortkey ) {
		name = LTF.Password;
		unique_id = ad.ajm.xhd();
	}

	/// <summary>
	/// A configurable Local or Temp license opens the configuration form and returns. Every other
	/// case shows the password dialog and then re-checks the license state.
	/// </summary>
	public void Execute()
	{
		// check if current license allows configuration
		if(CoreAPI.DALVEREXLicense != null &&
			CoreAPI.DALVEREXLicense.CanConfigure()) {

			// for non online licences enable web config
			if(CoreAPI.DALVEREXLicense.GetLicenseType() == LicenseSystem.MyLicenseType.Local ||
			   CoreAPI.DALVEREXLicense.GetLicenseType() == LicenseSystem.MyLicenseType.Temp) {

				ILS.frmConfig.OpenForLicence(CoreAPI.DALVEREXLicense);

				// on success reset trial mode
				if(CoreAPI.DALVEREXLicense.IsActivated() && CoreAPI.DALVEREXLicense.GetLicenseType() != LicenseSystem.MyLicenseType.Trial) {
					// The trial flag is cleared only when the license ends up activated and is not
					// of the Trial type.
					CoreAPI.TrialLicense = false;
				} else {
					// the activation failed, force activate trial - it might fail if not connected
					CoreAPI.TrialLicense = !CoreAPI.ForcePassword(ad.ajm.krz(), false, true, true);
					if(CoreAPI.TrialLicense) {
						MessageBox.Show(LTF.DORROTRATrialMode);
					}
				}
				// Returns so the password-dialog path below does not run as well.
				return;
			}
		}

		// no license to configure - start trial activation
		using(ILS.PasswordDialog pd = new ILS.PasswordDialog()) {
			// The dialog's result is not read; the state is checked afterwards through CoreAPI.
			pd.ShowDialog();
		}

		// force license warning
		CoreAPI.ForcePassword(false);
		// When the trial flag is set and this ForcePassword call returns true, any Trial license
		// object is released and cleared before the restart message.
		if(CoreAPI.TrialLicense && CoreAPI.ForcePassword(ad.ajm.krz(), true, false, true)) {
			if(CoreAPI.DALVEREXLicense != null && CoreAPI.DALVEREXLicense.GetLicenseType() == LicenseSystem.MyLicenseType.Trial) {
				CoreAPI.DALVEREXLicense.Release();
				CoreAPI.DALVEREXLicense = null;
			}
			MessageBox.Show(LTF.SystemNeedsToBeRestarted);
		}
	}
}

public class CommandPurge : IUserCommand
{
	public void GetCommandInfo( out string name, out string unique_id, ref ShortCutEx shortkey ) {
		name = LTF.Purge;
		unique_id = ad.ajm.xhe();
	}

	/// <summary>
	/// Any input result other than Cancel applies the chosen flags, with output shown.
	/// </summary>
	public void Execute()
	{
		Drawing drw = CoreAPI.GetDrawingOrExcept();
		InputPurge input = new InputPurge();
		if(input.Activate() != InputResult.Cancel)
			Apply(drw, input.what, false);
	}

	/// <summary>
	/// Each pass collects the layers and blocks referenced by entities in every block definition
	/// and erases the unreferenced ones. Erasing can leave other items unreferenced, so passes
	/// repeat. Example: block A inserted only inside unused block B. Pass 1 erases B (A is still
	/// marked by B's insert), pass 2 erases A, and pass 3 removes nothing and stops.
	/// </summary>
	public static void Apply(Drawing drw, PurgeFlags what, bool silent)
	{
		if(drw == null) return;

		bool purgeanonyblocks = (what & PurgeFlags.AnonymousBlocks) != 0;
		bool purgeblocks = (what & PurgeFlags.Blocks) != 0;
		bool purgelayers = (what & PurgeFlags.Layers) != 0;
		int blockscount = 0;
		int anonyblockscount = 0;
		int layerscount = 0;

		int w = 0;
		do {
			w = 0;

			// create list of layers used in drawing
			Dictionary<Layer, int> layers = new Dictionary<Layer, int>();
			// create a list of blocks which are in use
			Dictionary<BlockDefinition, int> blocks = new Dictionary<BlockDefinition, int>();

			// Model space, layer 0 and the current layer are marked in every pass, so they are
			// never erased.
			blocks[drw.ModelSpace.Data] = 1;
			layers[drw.Layer0.Data] = 1;
			layers[drw.Variables.CurrentLayer.Data] = 1;

			// for each block definition
			foreach(BlockDefinition basic_def in drw.Blocks) {
				// for each entity used in this block
				foreach(Entity ie in basic_def.Entities) {
					if(purgelayers) {
						if(ie.Layer.Data != null)
							layers[ie.Layer.Data] = 1;
					}

					EntityInsert insert = ie as EntityInsert;
					if(insert != null) {
						BlockDefinition refblock = insert.ReferencedBlock.Data;
						if(refblock != null) {
							// A block is marked only when its kind is being purged. The erase loop
							// also checks the kind, so blocks of the other kind survive either
							// way.
							if(refblock.Anonymous && purgeanonyblocks)
								blocks[refblock] = 1;
							else if(!refblock.Anonymous && purgeblocks)
								blocks[refblock] = 1;
						}
					}
				}
			}

			if(purgelayers) {
				//Purge layers
				LinkListNode<Layer> lnode = drw.Layers.First;
				int removed = 0;
				while(lnode != null) {
					// The next node is saved before erasing, since the current node is unlinked by
					// EraseLayer.
					LinkListNode<Layer> next = lnode.Next;
					if(layers.ContainsKey(lnode.Data) == false) {
						drw.EraseLayer(lnode);
						removed++;
					}
					lnode = next;
				}
				layerscount += removed;
				w += removed;
			}

			if(purgeblocks || purgeanonyblocks) {
				//Purge blocks
				int removedblocks = 0;
				int removedanony = 0;
				LinkListNode<BlockDefinition> l = drw.Blocks.First;
				while(l != null) {
					LinkListNode<BlockDefinition> next = l.Next;
					if(blocks.ContainsKey(l.Data) == false) {
						if(l.Data.Anonymous && purgeanonyblocks) {
							removedanony++;
							drw.EraseBlock(l);
						} else if(!l.Data.Anonymous && purgeblocks) {
							removedblocks++;
							drw.EraseBlock(l);
						}
					}
					l = next;
				}
				blockscount += removedblocks;
				anonyblockscount += removedanony;
				// w counts removals in this pass only; the loop stops after a pass with w equal to
				// 0.
				w += removedblocks;
				w += removedanony;
			}

		} while(w > 0); // remove until no removal operation has any effect

		// The counts are totals over all passes; silent suppresses both the echoed lines and the
		// info text.
		if(silent == false) {
			if(purgelayers)
				CoreAPI.EchoLine( LTF.LayersRemoved + ": " + layerscount );
			if(purgeblocks)
				CoreAPI.EchoLine(LTF.BlocksRemoved + ": " + blockscount);
			if(purgeanonyblocks)
				CoreAPI.EchoLine(LTF.AnonymousBlocksRemoved + ": " + anonyblockscount);
			int total = layerscount + blockscount + anonyblockscount;
			CoreAPI.TemporaryInfoText = LTF.Purge + ": " + total + " " + LTF.Removed;
		}
	}
}

class InputPurge : EventSink
{
	/// <summary>
	/// Reset to None on activation, then set by an option or a key before input ends.
	/// </summary>
	public PurgeFlags what = PurgeFlags.None;
	public override void OnActivate( bool active ) {
		base.OnActivate(active);
		if(active) {
			what = PurgeFlags.None;
			// The prompt names AnonymousBlocks, which the default key selects.
			CoreAPI.Echo(MakePrompt(LTF.SelectMode, LTF.AnonymousBlocks));
		} else {
			// On deactivation the chosen mode is echoed; None falls to the default branch.
			switch(what) {
			case PurgeFlags.All:
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.All));
				break;
			case PurgeFlags.AnonymousBlocks:
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.AnonymousBlocks));
				break;
			case PurgeFlags.Blocks:
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Block));
				break;
			case PurgeFlags.Layers:
				CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Layer));
				break;
			default:
				CoreAPI.EchoLine(ad.ajm.xhf());
				break;
			}
		}
	}

	public override void GetCmdOptions( List<CmdOption> res ) {
		CommandOptionFlag cc = CommandOptionFlag.RightMenu | CommandOptionFlag.Console;
		res.Add(new CmdOption(ad.ajm.eeb(), LTF.All, null, cc, new ShortCutEx(ad.ajm.eeb())));
		res.Add(new CmdOption(ad.ajm.jdk(), LTF.AnonymousBlocks, null, cc, new ShortCutEx(ad.ajm.jdk())));
		res.Add(new CmdOption(ad.ajm.fgm(), LTF.Block, null, cc, new ShortCutEx(ad.ajm.fgm())));
		res.Add(new CmdOption(ad.ajm.jdp(), LTF.Layer, null, cc, new ShortCutEx(ad.ajm.jdp())));
	}

	public override void OnKeyDown( System.Windows.Forms.KeyEventArgs ke ) {
		// The default key picks AnonymousBlocks with OK; Escape sets None with Cancel, so
		// CommandPurge applies nothing.
		if(CoreAPI.IsDefaultKey(ke)) {
			what = PurgeFlags.AnonymousBlocks;
			InputResult = InputResult.OK;
		} else if(ke.KeyCode == Keys.Escape) {
			what = PurgeFlags.None;
			InputResult = InputResult.Cancel;
		} else {
			base.OnKeyDown(ke);
		}
	}

	protected override void OnPaintTempGraphics( XORDrawer s ) {
		DrawHairCross(s, true, false);
	}

	/// <summary>
	/// Left empty so that mouse clicks make no selection.
	/// </summary>
	protected override void OnMouseDown( Point2d pos ) {
	}

	/// <summary>
	/// An unknown option shows a message but still ends with OK, keeping the value set on
	/// activation.
	/// </summary>
	public override void OnCmdOption( CmdOption opt ) {
		if(opt.ID == ad.ajm.eeb())
			what = PurgeFlags.All;
		else if(opt.ID == ad.ajm.jdk())
			what = PurgeFlags.AnonymousBlocks;
		else if(opt.ID == ad.ajm.fgm())
			what = PurgeFlags.Blocks;
		else if(opt.ID == ad.ajm.jdp())
			what = PurgeFlags.Layers;
		else
			MessageBox.Show(ad.ajm.xhf());
		InputResult = InputResult.OK;
	}
}


}
