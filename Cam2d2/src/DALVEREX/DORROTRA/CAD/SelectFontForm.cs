/*
 * Modal font picker. It fills an owner-drawn combo box with the fonts from
 * EntityText.EnumerateFonts, each label prefixed by font type. On load it preselects the font
 * named by the caller's Pango string, together with its bold and italic flags. Any change to the
 * font, a toggle or the sample text redraws a preview bitmap in the picture box. SelectedFont
 * joins the chosen entry with the toggles by appending style suffixes to the font id. The sample
 * text is static, so it carries over to the next time the dialog opens.
 */
using DALVEREX.Genamo;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA.CAD
{
    public class SelectFontForm : Form
    {
        EnumeratedFont selected;
        /// <summary>
        /// Shared by all instances and written back on every text edit, so a reopened dialog shows
        /// the last sample text.
        /// </summary>
        static string preview = NY.CH9();
        private ComboBox comboBox1;
        private Button button1;
        private Button button2;
        private System.ComponentModel.IContainer components = null;
        private string prefferedPangoName;
        private GroupBox groupBox1;
        private PictureBox pictureBox1;
        private TextBox textBox1;
        private CheckBox boldToggle;
        private CheckBox italicToggle;

        public SelectFontForm(string pangoName)
        {
            prefferedPangoName = pangoName;
            InitializeComponent();
            Translator.TranslateForm(this, true);
        }

        /// <summary>
        /// Builds a new font whose id carries the bold/italic suffixes, leaving the stored entry
        /// unchanged. selected is assigned only in the Load handler, so it must not be read before
        /// the form has loaded.
        /// </summary>
        public EnumeratedFont SelectedFont
        {
            get
            {
                string fname = selected.Name;
                string fontid = selected.FontID;
                EnumeratedFontType type = selected.Type;
                ApplyBoldItalic(ref fontid, boldToggle.Checked, italicToggle.Checked);
                return new EnumeratedFont(fname, fontid, type);
            }
        }

        private void SelectFontForm_Load(object sender, EventArgs e)
        {
            // The preview draws into this bitmap, so it must exist before UpdatePreview runs. It
            // is sized once, to the client area at load time.
            Bitmap imagebackground = new Bitmap(pictureBox1.ClientSize.Width, pictureBox1.ClientSize.Height);
            pictureBox1.Image = imagebackground;

            foreach (EnumeratedFont f in EntityText.EnumerateFonts())
            {
                comboBox1.Items.Add(f);
            }
            // Falls back to the first font when the Pango string does not parse or no name
            // matches.
            int index = 0;

            string name = NY.CH9();
            bool bold = false, italic = false;
            if (Turtle.FontUtils.ParsePangoString(prefferedPangoName, out name, out bold, out italic))
            {
                // Picks the first entry whose Name equals the parsed name exactly; the comparison
                // is case-sensitive.
                for (int k = 0; k < comboBox1.Items.Count; k++)
                {
                    EnumeratedFont f = (EnumeratedFont)(comboBox1.Items[k]);
                    if (f.Name == name)
                    {
                        index = k;
                        break;
                    }
                }
            }
            comboBox1.SelectedIndex = index;
            boldToggle.Checked = bold;
            italicToggle.Checked = italic;
            // selected is read straight from the combo box, because a programmatic SelectedIndex
            // change does not raise SelectionChangeCommitted.
            selected = (EnumeratedFont)comboBox1.SelectedItem;
            textBox1.Text = preview;
            // Setting Text raises TextChanged only when the value changes, so an explicit redraw
            // covers the case where the text is already the same.
            UpdatePreview();
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            preview = textBox1.Text;
            UpdatePreview();
        }

        private void UpdatePreview()
        {
            FontPreviewInPictureBox(pictureBox1, selected, boldToggle.Checked, italicToggle.Checked, textBox1.Text);
        }

        /// <summary>
        /// Requires picturebox.Image to be set. It clears to white and places the text at
        /// horizontal centre with its base position at margin y. The text height is the image
        /// height minus two margins; for a 100-pixel-high image, margin is 25 and the height is 50.
        /// </summary>
        public static void FontPreviewInPictureBox(PictureBox picturebox, EnumeratedFont fnt, bool bold, bool italic, string text)
        {
            using (Graphics g = Graphics.FromImage(picturebox.Image))
            {
                using (Turtle.Painter painter = new Turtle.PainterGDIPlus(g))
                {
                    string fontid = fnt.FontID;
                    ApplyBoldItalic(ref fontid, bold, italic);

                    int margin = (int)((double)picturebox.Image.Height * 0.25);
                    double scale = 1.00;
                    painter.AntiGrain = true;
                    painter.Color = 0;
                    painter.Clear(0xFFFFFF);
                    RegenData regenData = new RegenData(CoreAPI.CurrentDrawing);
                    Point2d pos = new Point2d((double)picturebox.Image.Width / 2.0, (double)margin);
                    EntityText et = new EntityText(fontid, text, pos, 0, picturebox.Image.Height - 2 * margin, TextJustify.Center, TextJustify.Left, 0);
                    // Fits the text in two steps, scaling about pos both times. First the height
                    // is capped at 2×margin, so an extent of 60 against a limit of 50 scales by
                    // 50/60. Then the width is capped at 90% of the image width.
                    if (et.Extents.Height > margin * 2)
                    {
                        scale = ((double)margin * 2) / et.Extents.Height;
                        et.Transform(Genamo.Matrix2d.CreateScaling(scale, pos));
                    }
                    if (et.Extents.Width > picturebox.Image.Width * 0.9)
                    {
                        double scale2 = picturebox.Image.Width * 0.9 / et.Extents.Width;
                        et.Transform(Genamo.Matrix2d.CreateScaling(scale2, pos));
                    }

                    // Only TrueType fonts get the shadow. It is drawn shifted 3 right and 3 down,
                    // and the shift is undone before the main draw.
                    if (fnt.Type == EnumeratedFontType.TTF)
                    {
                        //Mini offset shadow
                        et.Transform(Genamo.Matrix2d.CreateTranslation(3, -3));
                        et.Color = -14540253;
                        et.DirectDraw(painter, regenData, DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                        et.Transform(Genamo.Matrix2d.CreateTranslation(-3, 3));
                    }

                    //actual draw
                    et.Color = -1;
                    et.DirectDraw(painter, regenData, DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
                }
            }
            // Drawing into the Image does not repaint the control, so Refresh is needed to show
            // the new bitmap.
            picturebox.Refresh();
        }

        /// <summary>
        /// Appends one separator if either flag is set, then the bold suffix, then the italic
        /// suffix, always in that order.
        /// </summary>
        private static void ApplyBoldItalic(ref string fontid, bool bold, bool italic)
        {
            if (bold || italic)
                fontid += NY.CH7();
            if (bold)
                fontid += NY.CH18();
            if (italic)
                fontid += NY.CH19();
        }

        private void comboBox1_SelectionChangeCommitted(object sender, EventArgs e)
        {
            UpdateSelectedFont();
        }

        /// <summary>
        /// The toggles call this too, so any style change re-reads the font and redraws the
        /// preview.
        /// </summary>
        private void UpdateSelectedFont()
        {
            selected = (EnumeratedFont)comboBox1.SelectedItem;
            UpdatePreview();
        }

        private void boldToggle_CheckedChanged(object sender, EventArgs e)
        {
            UpdateSelectedFont();
        }

        private void italicToggle_CheckedChanged(object sender, EventArgs e)
        {
            UpdateSelectedFont();
        }

        /// <summary>
        /// The dialog closes through button1's OK DialogResult; nothing else runs here.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {

        }

        #region EnumeratedFontItemRender
        /// <summary>
        /// For a negative index only the background is drawn. Selected rows use the highlight text
        /// brush. TTF, SHX and GFN entries each get their own prefix, and other types get none.
        /// </summary>
        private void comboBox1_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            int index = e.Index;
            if (index < 0) return;

            EnumeratedFont f = (comboBox1.Items[index] as EnumeratedFont);
            Brush brush = SystemBrushes.ControlText;
            Font font = e.Font;
            if ((e.State & DrawItemState.Selected) > 0)
            {
                brush = SystemBrushes.HighlightText;
            }
            string label = f.ToString();
            if (f.Type == EnumeratedFontType.TTF)
                label = NY.CH3() + label;
            else if (f.Type == EnumeratedFontType.SHX)
                label = NY.CH4() + label;
            else if (f.Type == EnumeratedFontType.GFN)
                label = NY.CH5() + label;

            e.Graphics.DrawString(label, font, brush, e.Bounds);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// DropDownList with OwnerDrawFixed relies on the DrawItem handler above to paint every
        /// entry. AcceptButton and CancelButton let Enter and Esc close the dialog with OK or
        /// Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectFontForm));
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.italicToggle = new System.Windows.Forms.CheckBox();
            this.boldToggle = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBox1
            // 
            this.comboBox1.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.comboBox1.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.comboBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.Name = NY.CH23();
            this.comboBox1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBox1_DrawItem);
            this.comboBox1.SelectionChangeCommitted += new System.EventHandler(this.comboBox1_SelectionChangeCommitted);
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.button1, NY.CH1());
            this.button1.Name = NY.CH1();
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button2, NY.CH22());
            this.button2.Name = NY.CH22();
            this.button2.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.pictureBox1);
            this.groupBox1.Controls.Add(this.textBox1);
            resources.ApplyResources(this.groupBox1, NY.CH10());
            this.groupBox1.Name = NY.CH10();
            this.groupBox1.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.pictureBox1, NY.CH6());
            this.pictureBox1.Name = NY.CH6();
            this.pictureBox1.TabStop = false;
            // 
            // textBox1
            // 
            resources.ApplyResources(this.textBox1, NY.CH25());
            this.textBox1.Name = NY.CH25();
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // italicToggle
            // 
            resources.ApplyResources(this.italicToggle, NY.CH28());
            this.italicToggle.Image = global::DALVEREX.DORROTRA.Properties.Resources.Italic;
            this.italicToggle.Name = NY.CH28();
            this.italicToggle.UseVisualStyleBackColor = true;
            this.italicToggle.CheckedChanged += new System.EventHandler(this.italicToggle_CheckedChanged);
            // 
            // boldToggle
            // 
            resources.ApplyResources(this.boldToggle, NY.CH29());
            this.boldToggle.Image = global::DALVEREX.DORROTRA.Properties.Resources.bold;
            this.boldToggle.Name = NY.CH29();
            this.boldToggle.UseVisualStyleBackColor = true;
            this.boldToggle.CheckedChanged += new System.EventHandler(this.boldToggle_CheckedChanged);
            // 
            // SelectFontForm
            // 
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.Controls.Add(this.italicToggle);
            this.Controls.Add(this.boldToggle);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.comboBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = NY.CH0();
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SelectFontForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
