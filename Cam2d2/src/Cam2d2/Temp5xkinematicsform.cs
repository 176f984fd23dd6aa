/*
 * Edits one Machine2's head settings in a modal dialog whose head list comes from shared
 * subfolders that each hold a definition file and a preview image. Picking a head, from the list
 * or by clicking the picture, writes its name to mac at once and reloads the preview, and the
 * position list also writes mac.HeadPos at once. Tilts, parking angle, default tool and the
 * switches reach mac only in button4_Click. The other buttons import a zip archive as a new head
 * folder, copy the current folder under a new name, start a process on the definition file, or
 * apply that file to mac.
 */
#nullable disable
namespace Cam2d2;

using DALVEREX.DORROTRA;
using Ionic.Zip;
using System;
using ad;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// Edits the five-axis head settings of one Machine2 in place.
/// </summary>
public class Temp5xkinematicsform : Form
{
    /// <summary>
    /// The machine whose head settings every handler reads and writes.
    /// </summary>
    private Machine2 mac;
    private IContainer components;
    private CheckBox AngleInterpolation;
    private CheckBox ArcVectors;
    private Label label90;
    private Label label104;
    private UniEdit HeadMinTilt;
    private RadioButton TACOff;
    private RadioButton TACOn;
    private ComboBox HeadKinematic;
    private Label label12;
    private NumericUpDown HeadDefaultTool;
    private Label label94;
    private UniEdit HeadParkingPosition;
    private CheckBox HeadSecondaryReversed;
    private Label label87;
    private UniEdit HeadSecondaryTilt;
    private CheckBox HeadPrimaryReversed;
    private PictureBox pictureBox3;
    private ComboBox HeadPos;
    private ComboBox HeadType;
    private GroupBox groupBox1;
    private Button button3;
    private Button button13;
    private Button button1;
    private Label label1;
    private Button button2;
    private Button button4;

    /// <summary>
    /// InitializeComponent runs first, and Load fires only once the form is shown, so mac is set
    /// before any handler can read it.
    /// </summary>
    public Temp5xkinematicsform(Machine2 mac)
    {
        this.InitializeComponent();
        this.mac = mac;
    }

    /// <summary>
    /// The ShowDialog result is ignored, so what reaches mac depends only on which handlers ran.
    /// </summary>
    public static void ShowForm(Machine2 mac)
    {
        using (Temp5xkinematicsform kinematicsform = new Temp5xkinematicsform(mac))
            kinematicsform.ShowDialog();
    }

    /// <summary>
    /// Imports a head from a zip archive into a shared folder named after the archive file; for
    /// example, picking HeadA.zip fills folder HeadA and selects HeadA in the list.
    /// </summary>
    private void button13_Click(object sender, EventArgs e)
    {
        using (OpenFileDialog openFileDialog = new OpenFileDialog())
        {
            openFileDialog.Filter = ajm.gkw();
            openFileDialog.Multiselect = false;
            if (openFileDialog.ShowDialog() != DialogResult.OK)
                return;
            // A file the zip library does not recognise only shows a message, and nothing is
            // written.
            if (!ZipFile.IsZipFile(openFileDialog.FileName))
            {
                MessageBox.Show(LTF.NotPossible + ajm.gkx());
            }
            else
            {
                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
                string path1 = CoreAPI.PathShared + ajm.fwi() + fileNameWithoutExtension;
                // Answering No returns before any file is touched; a folder is created only when
                // none exists yet.
                if (Directory.Exists(path1))
                {
                    if (MessageBox.Show(fileNameWithoutExtension + ajm.dne() + LTF.alreadyExistsOverwrite, ajm.dkb(), MessageBoxButtons.YesNo) == DialogResult.No)
                        return;
                }
                else
                    Directory.CreateDirectory(path1);
                using (ZipFile zipFile = new ZipFile(openFileDialog.FileName))
                {
                    foreach (ZipEntry zipEntry in zipFile)
                    {
                        if (!zipEntry.IsDirectory)
                        {
                            // Only the entry's file name is kept, so archive subfolders are
                            // flattened into one folder and same-named entries overwrite each
                            // other in archive order.
                            string path2 = Path.Combine(path1, Path.GetFileName(zipEntry.FileName));
                            // FileMode.Create overwrites files already there; files in an existing
                            // folder that the archive lacks stay in place.
                            using (FileStream fileStream = new FileStream(path2, FileMode.Create))
                                zipEntry.Extract(fileStream);
                        }
                    }
                }
                // An existing list entry is reused so reimporting never adds a duplicate name;
                // setting SelectedIndex raises HeadType_SelectedIndexChanged, which writes
                // mac.HeadDefinition and reloads the preview.
                int index = this.HeadType.Items.IndexOf(fileNameWithoutExtension);
                if (index < 0)
                    index = this.HeadType.Items.Add(fileNameWithoutExtension);
                this.HeadType.SelectedIndex = index;
            }
        }
    }

    private void Temp5xkinematicsform_Load(object sender, EventArgs e)
    {
        // Only subfolders that contain the definition file are listed.
        foreach (string directory in Directory.EnumerateDirectories(CoreAPI.PathShared + ajm.fhg()))
        {
            // Only the folder name becomes the list item, and the other handlers rebuild paths
            // from HeadType.Text, so item text and folder name must match exactly.
            string fileName = Path.GetFileName(directory);
            if (File.Exists(directory + ajm.gky()))
                this.HeadType.Items.Add(fileName);
        }
        // If the stored definition is missing, the first entry is chosen; the selection event then
        // writes that name to mac even if the dialog is later closed another way. With an empty
        // list the index stays -1.
        int index = this.HeadType.Items.IndexOf(this.mac.HeadDefinition);
        if (index < 0 && this.HeadType.Items.Count > 0)
            index = 0;
        this.HeadType.SelectedIndex = index;
        // mac.HeadPos must lie in 0..3, the four HeadPos items, or this assignment throws.
        this.HeadPos.SelectedIndex = this.mac.HeadPos;
        // From here on values only fill the controls, and they reach mac again in button4_Click;
        // this control holds HeadMaxTilt.
        this.HeadSecondaryTilt.Value = this.mac.HeadMaxTilt;
        this.HeadMinTilt.Value = this.mac.HeadMinTilt;
        this.HeadParkingPosition.Value = this.mac.HeadPrimaryParkingAngle;
        // mac.HeadDefaultTool must lie in 1..8, the control's range, or NumericUpDown throws.
        this.HeadDefaultTool.Value = (Decimal) this.mac.HeadDefaultTool;
        // Both radio buttons are set, so the Checked = true given to TACOn in InitializeComponent
        // never survives.
        this.TACOn.Checked = this.mac.DefaultTAC;
        this.TACOff.Checked = !this.mac.DefaultTAC;
        this.ArcVectors.Checked = this.mac.FlattenBevelArcs;
        this.AngleInterpolation.Checked = this.mac.ControllerAngleInterpolation;
    }

    private void button3_Click(object sender, EventArgs e)
    {
        // Starts the process named by ajm.gkz() on the selected head's definition file.
        string path = CoreAPI.PathShared + ajm.fwi() + this.HeadType.Text + ajm.gky();
        // The path is quoted so folder names with spaces reach the program as one argument.
        Process.Start(ajm.gkz(), "\"" + path + "\"");
    }

    /// <summary>
    /// This writes to mac on every selection, not only when button4 is clicked.
    /// </summary>
    private void HeadType_SelectedIndexChanged(object sender, EventArgs e)
    {
        this.mac.HeadDefinition = this.HeadType.Text;
        // The preview is redrawn right after, so it always matches the name just stored.
        this.SetImage();
    }

    private void SetImage()
    {
        // The preview image is looked up in the selected head's folder, and a missing file clears
        // the picture instead of leaving the previous head's image.
        string path = CoreAPI.PathShared + ajm.fwi() + this.HeadType.Text + ajm.fwj();
        if (File.Exists(path))
        {
            // The file is read into memory first so the image does not keep the file on disk open.
            using (MemoryStream memoryStream = new MemoryStream(File.ReadAllBytes(path)))
            using (Image image = Image.FromStream(memoryStream))
                this.pictureBox3.Image = new Bitmap(image);
        }
        else
            this.pictureBox3.Image = null;
    }

    /// <summary>
    /// Loads the selected definition file, lets HeadPreviewForm.Apply write it into mac with the
    /// counter pc starting at 0 and unused afterwards, then redraws the preview.
    /// </summary>
    private void button1_Click(object sender, EventArgs e)
    {
        string path = CoreAPI.PathShared + ajm.fwi() + this.HeadType.Text + ajm.gky();
        // A missing definition file makes this a silent no-op.
        if (!File.Exists(path))
            return;
        HeadDefinition headDefinition = new HeadDefinition();
        headDefinition.Load(path);
        int pc = 0;
        HeadPreviewForm.Apply(headDefinition, this.mac, ref pc, false);
        this.SetImage();
    }

    private void pictureBox3_Click(object sender, EventArgs e)
    {
    }

    private void pictureBox3_MouseDown(object sender, MouseEventArgs e)
    {
        if (this.HeadType.Items.Count == 0)
            return;
        // Wraps around the list, e.g. with 3 entries index 2 goes to 0.
        this.HeadType.SelectedIndex = (this.HeadType.SelectedIndex + 1) % this.HeadType.Items.Count;
    }

    private void HeadDir_SelectedIndexChanged(object sender, EventArgs e)
    {
        // button4_Click writes the same index again, so both paths agree.
        this.mac.HeadPos = this.HeadPos.SelectedIndex;
    }

    /// <summary>
    /// Copies the selected head's folder to a new folder named by the user and selects the copy,
    /// which points mac at it through HeadType_SelectedIndexChanged.
    /// </summary>
    private void button2_Click(object sender, EventArgs e)
    {
        try
        {
            string Value = ajm.dkb();
            if (!InputStringForm.Show(LTF.Name, LTF.Copy, ref Value, true, false, false))
                return;
            Value = Value.Trim();
            // Leaving the name at its initial value counts as cancel.
            if (Value == ajm.dkb())
                return;
            string path1 = CoreAPI.PathShared + ajm.fwi() + Value;
            // A name with invalid file-name characters, or one matching an existing folder, is
            // refused, and the inner test picks which message to show.
            if (string.IsNullOrEmpty(path1) || Value.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || Directory.Exists(path1))
            {
                if (Directory.Exists(path1))
                {
                    MessageBox.Show(LTF.NameAlreadyExists);
                }
                else
                {
                    MessageBox.Show(LTF.NotAllowed);
                }
            }
            else
            {
                Directory.CreateDirectory(path1);
                // Only top-level files are copied; the target folder is new, so File.Copy meets no
                // existing files.
                foreach (string file in Directory.EnumerateFiles(CoreAPI.PathShared + ajm.fwi() + this.HeadType.Text))
                {
                    string destFileName = path1 + ajm.drl() + Path.GetFileName(file);
                    File.Copy(file, destFileName);
                }
                int index = this.HeadType.Items.IndexOf(Value);
                if (index < 0)
                    index = this.HeadType.Items.Add(Value);
                this.HeadType.SelectedIndex = index;
            }
        }
        catch
        {
            // Any failure ends here, for example a locked file during File.Copy, and the new
            // folder keeps whatever was copied before it.
            MessageBox.Show(ajm.gla());
        }
    }

    /// <summary>
    /// button4 carries DialogResult.OK, so the dialog closes after these values are written.
    /// </summary>
    private void button4_Click(object sender, EventArgs e)
    {
        // HeadType and HeadPos are written again even though their handlers already did, so mac
        // matches the dialog whatever order events ran in.
        this.mac.HeadDefinition = this.HeadType.Text;
        this.mac.HeadPos = this.HeadPos.SelectedIndex;
        this.mac.HeadMaxTilt = this.HeadSecondaryTilt.Value;
        this.mac.HeadMinTilt = this.HeadMinTilt.Value;
        this.mac.HeadPrimaryParkingAngle = this.HeadParkingPosition.Value;
        // The cast stays within 1..8, the control's range.
        this.mac.HeadDefaultTool = (int) this.HeadDefaultTool.Value;
        this.mac.DefaultTAC = this.TACOn.Checked;
        this.mac.FlattenBevelArcs = this.ArcVectors.Checked;
        this.mac.ControllerAngleInterpolation = this.AngleInterpolation.Checked;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
            this.components.Dispose();
        // base.Dispose also disposes the child controls added to the form.
        base.Dispose(disposing);
    }

    /// <summary>
    /// Layout is suspended while control properties are set and resumed at the end, and the
    /// selection handlers attached here fire later when Load assigns SelectedIndex.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof (Temp5xkinematicsform));
        this.AngleInterpolation = new CheckBox();
        this.ArcVectors = new CheckBox();
        this.label90 = new Label();
        this.label104 = new Label();
        this.TACOff = new RadioButton();
        this.TACOn = new RadioButton();
        this.HeadKinematic = new ComboBox();
        this.label12 = new Label();
        this.HeadDefaultTool = new NumericUpDown();
        this.label94 = new Label();
        this.HeadSecondaryReversed = new CheckBox();
        this.label87 = new Label();
        this.HeadPrimaryReversed = new CheckBox();
        this.pictureBox3 = new PictureBox();
        this.HeadPos = new ComboBox();
        this.HeadType = new ComboBox();
        this.groupBox1 = new GroupBox();
        this.button3 = new Button();
        this.button13 = new Button();
        this.button1 = new Button();
        this.label1 = new Label();
        this.button2 = new Button();
        this.button4 = new Button();
        this.HeadMinTilt = new UniEdit();
        this.HeadSecondaryTilt = new UniEdit();
        this.HeadParkingPosition = new UniEdit();
        this.HeadDefaultTool.BeginInit();
        ((ISupportInitialize) this.pictureBox3).BeginInit();
        this.groupBox1.SuspendLayout();
        this.SuspendLayout();
        this.AngleInterpolation.AutoSize = true;
        this.AngleInterpolation.ImeMode = ImeMode.NoControl;
        this.AngleInterpolation.Location = new Point(11, 471);
        this.AngleInterpolation.Name = ajm.glb();
        this.AngleInterpolation.Size = new Size(209, 17);
        this.AngleInterpolation.TabIndex = 89;
        this.AngleInterpolation.Text = ajm.glc();
        this.AngleInterpolation.UseVisualStyleBackColor = true;
        this.ArcVectors.AutoSize = true;
        this.ArcVectors.ImeMode = ImeMode.NoControl;
        this.ArcVectors.Location = new Point(11, 448);
        this.ArcVectors.Name = ajm.gld();
        this.ArcVectors.Size = new Size(93, 17);
        this.ArcVectors.TabIndex = 88;
        this.ArcVectors.Text = ajm.gbe();
        this.ArcVectors.UseVisualStyleBackColor = true;
        this.label90.AutoSize = true;
        this.label90.ImeMode = ImeMode.NoControl;
        this.label90.Location = new Point(6, 20);
        this.label90.Name = ajm.gle();
        this.label90.Size = new Size(79, 13);
        this.label90.TabIndex = 104;
        this.label90.Text = ajm.glf();
        this.label90.TextAlign = ContentAlignment.MiddleRight;
        this.label104.ImeMode = ImeMode.NoControl;
        this.label104.Location = new Point(32, 310);
        this.label104.Name = ajm.glg();
        this.label104.Size = new Size(190, 20);
        this.label104.TabIndex= 103;
        this.label104.Text = ajm.glh();
        this.label104.TextAlign = ContentAlignment.MiddleRight;
        this.TACOff.AutoSize = true;
        this.TACOff.ImeMode = ImeMode.NoControl;
        this.TACOff.Location = new Point(11, 425);
        this.TACOff.Name = ajm.gli();
        this.TACOff.Size = new Size(98, 17);
        this.TACOff.TabIndex = 101;
        this.TACOff.Text = ajm.glj();
        this.TACOff.UseVisualStyleBackColor = true;
        this.TACOn.AutoSize = true;
        this.TACOn.Checked = true;
        this.TACOn.ImeMode = ImeMode.NoControl;
        this.TACOn.Location = new Point(11, 405);
        this.TACOn.Name = ajm.glk();
        this.TACOn.Size = new Size(98, 17);
        this.TACOn.TabIndex = 100;
        this.TACOn.TabStop = true;
        this.TACOn.Text = ajm.gll();
        this.TACOn.UseVisualStyleBackColor = true;
        this.HeadKinematic.DropDownStyle = ComboBoxStyle.DropDownList;
        this.HeadKinematic.FormattingEnabled = true;
        this.HeadKinematic.Items.AddRange(new object[3]{ajm.glm(), ajm.gln(), ajm.glo()});
        this.HeadKinematic.Location = new Point(6, 36);
        this.HeadKinematic.Name = ajm.glp();
        this.HeadKinematic.Size = new Size(164, 21);
        this.HeadKinematic.TabIndex = 99;
        this.label12.ImeMode = ImeMode.NoControl;
        this.label12.Location = new Point(32, 373);
        this.label12.Name = ajm.ebt();
        this.label12.Size = new Size(191, 20);
        this.label12.TabIndex = 97;
        this.label12.Text = ajm.glq();
        this.label12.TextAlign = ContentAlignment.MiddleRight;
        this.HeadDefaultTool.Location = new Point(229, 373);
        this.HeadDefaultTool.Maximum = new Decimal(new int[4]{8, 0, 0, 0});
        this.HeadDefaultTool.Minimum = new Decimal(new int[4]{ 1, 0, 0, 0});
        this.HeadDefaultTool.Name = ajm.glr();
        this.HeadDefaultTool.Size = new Size(80, 20);
        this.HeadDefaultTool.TabIndex = 96;
        this.HeadDefaultTool.Value = new Decimal(new int[4]{ 1, 0, 0, 0});
        this.label94.ImeMode = ImeMode.NoControl;
        this.label94.Location = new Point(32, 342);
        this.label94.Name = ajm.gls();
        this.label94.Size = new Size(190, 20);
        this.label94.TabIndex= 95;
        this.label94.Text = ajm.glt();
        this.label94.TextAlign = ContentAlignment.MiddleRight;
        this.HeadSecondaryReversed.AutoSize = true;
        this.HeadSecondaryReversed.ImeMode = ImeMode.NoControl;
        this.HeadSecondaryReversed.Location = new Point(9, 85);
        this.HeadSecondaryReversed.Margin = new Padding(2);
        this.HeadSecondaryReversed.Name = ajm.glu();
        this.HeadSecondaryReversed.Size = new Size(145, 17);
        this.HeadSecondaryReversed.TabIndex = 89;
        this.HeadSecondaryReversed.Text = ajm.glv();
        this.HeadSecondaryReversed.UseVisualStyleBackColor = true;
        this.label87.ImeMode = ImeMode.NoControl;
        this.label87.Location = new Point(32, 278);
        this.label87.Name = ajm.glw();
        this.label87.Size = new Size(190, 20);
        this.label87.TabIndex = 86;
        this.label87.Text = ajm.glx();
        this.label87.TextAlign = ContentAlignment.MiddleRight;
        this.HeadPrimaryReversed.AutoSize = true;
        this.HeadPrimaryReversed.ImeMode = ImeMode.NoControl;
        this.HeadPrimaryReversed.Location = new Point(9, 64);
        this.HeadPrimaryReversed.Margin = new Padding(2);
        this.HeadPrimaryReversed.Name = ajm.gly();
        this.HeadPrimaryReversed.Size = new Size(129, 17);
        this.HeadPrimaryReversed.TabIndex = 84;
        this.HeadPrimaryReversed.Text = ajm.glz();
        this.HeadPrimaryReversed.UseVisualStyleBackColor = true;
        this.pictureBox3.BackColor = Color.White;
        this.pictureBox3.ImeMode = ImeMode.NoControl;
        this.pictureBox3.Location = new Point(11, 11);
        this.pictureBox3.Margin = new Padding(2);
        this.pictureBox3.Name = ajm.gma();
        this.pictureBox3.Size = new Size(298, 204);
        this.pictureBox3.SizeMode = PictureBoxSizeMode.Zoom;
        this.pictureBox3.TabIndex = 83;
        this.pictureBox3.TabStop = false;
        this.pictureBox3.Click += new EventHandler(this.pictureBox3_Click);
        this.pictureBox3.MouseDown += new MouseEventHandler(this.pictureBox3_MouseDown);
        this.HeadPos.DropDownStyle = ComboBoxStyle.DropDownList;
        this.HeadPos.FormattingEnabled = true;
        this.HeadPos.Items.AddRange(new object[4]{ajm.dmw(), ajm.fwo(), ajm.fwp(), ajm.fwq()});
        this.HeadPos.Location = new Point(229, 249);
        this.HeadPos.Margin = new Padding(2);
        this.HeadPos.Name = ajm.gmb();
        this.HeadPos.Size = new Size(80, 21);
        this.HeadPos.TabIndex = 86;
        this.HeadPos.SelectedIndexChanged += new EventHandler(this.HeadDir_SelectedIndexChanged);
        this.HeadType.DropDownStyle = ComboBoxStyle.DropDownList;
        this.HeadType.FormattingEnabled = true;
        this.HeadType.Location = new Point(11, 219);
        this.HeadType.Margin = new Padding(2);
        this.HeadType.Name = ajm.gmc();
        this.HeadType.Size = new Size(298, 21);
        this.HeadType.TabIndex = 85;
        this.HeadType.SelectedIndexChanged += new EventHandler(this.HeadType_SelectedIndexChanged);
        this.groupBox1.Controls.Add((Control) this.HeadKinematic);
        this.groupBox1.Controls.Add((Control) this.HeadPrimaryReversed);
        this.groupBox1.Controls.Add((Control) this.HeadSecondaryReversed);
        this.groupBox1.Controls.Add((Control) this.label90);
        this.groupBox1.Location = new Point(11, 494);
        this.groupBox1.Name = ajm.dte();
        this.groupBox1.Size = new Size(298, 110);
        this.groupBox1.TabIndex = 105;
        this.groupBox1.TabStop = false;
        this.groupBox1.Text = ajm.gmd();
        this.button3.Image = (Image) Glyphs.stdbtn_edit;
        this.button3.ImeMode = ImeMode.NoControl;
        this.button3.Location = new Point(314, 79);
        this.button3.Name = ajm.dku();
        this.button3.Size = new Size(28, 28);
        this.button3.TabIndex = 108;
        this.button3.UseVisualStyleBackColor = true;
        this.button3.Click += new EventHandler(this.button3_Click);
        this.button13.Image = (Image) Glyphs.stdbtn_add;
        this.button13.ImeMode = ImeMode.NoControl;
        this.button13.Location = new Point(314, 11);
        this.button13.Name = ajm.dxv();
        this.button13.Size = new Size(28, 28);
        this.button13.TabIndex = 107;
        this.button13.UseVisualStyleBackColor = true;
        this.button13.Click += new EventHandler(this.button13_Click);
        this.button1.Image = (Image) resources.GetObject(ajm.fxr());
        this.button1.ImeMode = ImeMode.NoControl;
        this.button1.Location = new Point(314, 113);
        this.button1.Name = ajm.dlc();
        this.button1.Size = new Size(28, 28);
        this.button1.TabIndex = 109;
        this.button1.UseVisualStyleBackColor = true;
        this.button1.Click += new EventHandler(this.button1_Click);
        this.label1.ImeMode = ImeMode.NoControl;
        this.label1.Location = new Point(32, 250);
        this.label1.Name = ajm.dlb();
        this.label1.Size = new Size(190, 20);
        this.label1.TabIndex = 110;
        this.label1.Text = ajm.fxb();
        this.label1.TextAlign = ContentAlignment.MiddleRight;
        this.button2.Image = (Image) Glyphs.copy;
        this.button2.ImeMode = ImeMode.NoControl;
        this.button2.Location = new Point(314, 45);
        this.button2.Name = ajm.dky();
        this.button2.Size = new Size(28, 28);
        this.button2.TabIndex = 111;
        this.button2.UseVisualStyleBackColor = true;
        this.button2.Click += new EventHandler(this.button2_Click);
        this.button4.DialogResult = DialogResult.OK;
        this.button4.Location = new Point(139, 610);
        this.button4.Name = ajm.dkt();
        this.button4.Size = new Size(75, 23);
        this.button4.TabIndex = 112;
        this.button4.Text = ajm.fiy();
        this.button4.UseVisualStyleBackColor = true;
        this.button4.Click += new EventHandler(this.button4_Click);
        this.HeadMinTilt.DefaultColor = Color.Blue;
        this.HeadMinTilt.EditUnit = UnitType.DegreesCCW;
        this.HeadMinTilt.EditValue = 0.05;
        this.HeadMinTilt.FixedDecimals = true;
        this.HeadMinTilt.Location = new Point(229, 310);
        this.HeadMinTilt.Margin = new Padding(4);
        this.HeadMinTilt.MaxValue = 2.0;
        this.HeadMinTilt.MaxValueEnabled = true;
        this.HeadMinTilt.MinValue = 0.01;
        this.HeadMinTilt.MinValueEnabled = true;
        this.HeadMinTilt.Name = ajm.gme();
        this.HeadMinTilt.Size = new Size(124, 24);
        this.HeadMinTilt.SuffixMode = true;
        this.HeadMinTilt.TabIndex = 102;
        this.HeadMinTilt.TextBackColor = SystemColors.Window;
        this.HeadMinTilt.USDecimalPlaces = 3;
        this.HeadMinTilt.USEditUnit = UnitType.DegreesCCW;
        this.HeadMinTilt.Value = 0.05;
        this.HeadSecondaryTilt.DecimalPlaces = 1;
        this.HeadSecondaryTilt.DefaultColor = Color.Blue;
        this.HeadSecondaryTilt.EditUnit = UnitType.DegreesCCW;
        this.HeadSecondaryTilt.EditValue = 0.0;
        this.HeadSecondaryTilt.FixedDecimals = true;
        this.HeadSecondaryTilt.Location = new Point(229, 278);
        this.HeadSecondaryTilt.Margin = new Padding(4);
        this.HeadSecondaryTilt.MaxValue = 125.0;
        this.HeadSecondaryTilt.MaxValueEnabled = true;
        this.HeadSecondaryTilt.MinValue = 0.0;
        this.HeadSecondaryTilt.MinValueEnabled = true;
        this.HeadSecondaryTilt.Name = ajm.gmf();
        this.HeadSecondaryTilt.Size = new Size(124, 24);
        this.HeadSecondaryTilt.SuffixMode = true;
        this.HeadSecondaryTilt.TabIndex = 85;
        this.HeadSecondaryTilt.TextBackColor = SystemColors.Window;
        this.HeadSecondaryTilt.USDecimalPlaces = 1;
        this.HeadSecondaryTilt.USEditUnit = UnitType.DegreesCCW;
        this.HeadParkingPosition.DecimalPlaces = 1;
        this.HeadParkingPosition.DefaultColor = Color.Blue;
        this.HeadParkingPosition.EditUnit = UnitType.DegreesCCW;
        this.HeadParkingPosition.EditValue = 0.0;
        this.HeadParkingPosition.FixedDecimals = true;
        this.HeadParkingPosition.Location = new Point(229, 342);
        this.HeadParkingPosition.Margin = new Padding(4);
        this.HeadParkingPosition.MaxValue = 360.0;
        this.HeadParkingPosition.MinValue = -360.0;
        this.HeadParkingPosition.Name = ajm.gmg();
        this.HeadParkingPosition.Size = new Size(124, 24);
        this.HeadParkingPosition.SuffixMode = true;
        this.HeadParkingPosition.TabIndex = 94;
        this.HeadParkingPosition.TextBackColor = SystemColors.Window;
        this.HeadParkingPosition.USDecimalPlaces = 1;
        this.HeadParkingPosition.USEditUnit = UnitType.DegreesCCW;
        this.AcceptButton = (IButtonControl) this.button4;
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(352, 639);
        this.Controls.Add((Control) this.button4);
        this.Controls.Add((Control) this.button2);
        this.Controls.Add((Control) this.label1);
        this.Controls.Add((Control) this.button1);
        this.Controls.Add((Control) this.button3);
        this.Controls.Add((Control) this.button13);
        this.Controls.Add((Control) this.groupBox1);
        this.Controls.Add((Control) this.label12);
        this.Controls.Add((Control) this.TACOff);
        this.Controls.Add((Control) this.HeadDefaultTool);
        this.Controls.Add((Control) this.label104);
        this.Controls.Add((Control) this.TACOn);
        this.Controls.Add((Control) this.HeadMinTilt);
        this.Controls.Add((Control) this.AngleInterpolation);
        this.Controls.Add((Control) this.ArcVectors);
        this.Controls.Add((Control) this.pictureBox3);
        this.Controls.Add((Control) this.HeadPos);
        this.Controls.Add((Control) this.label87);
        this.Controls.Add((Control) this.HeadSecondaryTilt);
        this.Controls.Add((Control) this.HeadType);
        this.Controls.Add((Control) this.HeadParkingPosition);
        this.Controls.Add((Control) this.label94);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = ajm.gmh();
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = ajm.gmi();
        this.Load += new EventHandler(this.Temp5xkinematicsform_Load);
        this.HeadDefaultTool.EndInit();
        ((ISupportInitialize) this.pictureBox3).EndInit();
        this.groupBox1.ResumeLayout(false);
        this.groupBox1.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
