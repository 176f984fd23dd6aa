/*
 * A dialog for labelling a list of parts and managing label templates, text justification and
 * label height. When shown, it reads the machine's label height and the saved justification and
 * templates from user configuration. It then finds the sheet each part lies on and stores that in
 * dict. Parts without labels get a label built from the default template and positioned by
 * PlaceLabel; existing labels are renamed through CreateName. The action buttons store a result
 * code in res, and for two of them also template and height, then hide the form; closing writes
 * the justification and templates back to the configuration.
 */
namespace Cam2d2 {
    using DALVEREX.Genamo;
    using DALVEREX.DORROTRA;
    using DALVEREX.DORROTRA.CAD;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class LabelForm : Form {
        /// <summary>
        /// Sheet name per part node, filled in LabelForm_Shown before any CreateName call, because
        /// CreateName indexes it and would throw for a node it lacks.
        /// </summary>
        private Dictionary<LinkListNode<Entity>, string> dict = new Dictionary<LinkListNode<Entity>, string>();
        private IContainer components = null;
        public string template = ad.ajm.dkb();
        public TextBox textBox1;
        private Button button1;
        private Button button4;
        private Button button5;
        private Button button6;
        private Button button7;
        /// <summary>
        /// Template texts kept index-aligned with comboBox1.Items: entry 0 is the default template,
        /// and entries 1 onward match the named items, so every add or remove must touch both
        /// lists.
        /// </summary>
        private List<string> savedlabels = new List<string>();
        private Material2 mat;
        private Machine2 mac;
        private List<LinkListNode<Entity>> parts;
        /// <summary>
        /// Result code set by the action buttons (1 to 7) before the form is hidden; Shown and
        /// FormClosing reset it to 0.
        /// </summary>
        public int res;
        public TextJustify XJust = TextJustify.Center;
        public TextJustify YJust = TextJustify.Center;
        private ComboBox comboBox1;
        private Button button10;
        private Button button11;
        private Button button15;
        /// <summary>
        /// Null when the height edit still equals the machine's label height, otherwise the height
        /// the user entered.
        /// </summary>
        public double? height;
        public UniEdit DistanceEdit;
        private GroupBox groupBox1;
        private Button button8;
        private Label label1;
        private Button button3;
        private Label label2;
        private GroupBox groupBox2;
        private Button button2;
        private Button button9;
        private ToolTip toolTip1;
        private Button button12;
        private Button button14;
        private Button button13;

        /// <summary>
        /// Translation must run after InitializeComponent so the controls exist; all data loading
        /// waits for the Shown event.
        /// </summary>
        public LabelForm(List<LinkListNode<Entity>> parts) {
            this.InitializeComponent();
            Translator.TranslateForm(this, true);
            this.parts = parts;
        }

        private void LabelForm_Shown(object sender, EventArgs e) {
            // The machine default height seeds the edit, so button8 and button11 can tell whether
            // the user changed it.
            CamAPI.GetMatMacOrDefault(out this.mat, out this.mac);
            DistanceEdit.Value = this.mac.LabelHeight;
            this.savedlabels = new List<string>();
            this.comboBox1.Items.Clear();
            this.res = 0;
            string item = ad.ajm.iej();
            // Slot 0 of savedlabels and the first combo item are always the default template.
            // Named templates are added only when the stored name list differs from the dkb value;
            // names are split on ';' and texts on '¨', and the hrq/dqb replacement undoes the one
            // applied when saving.
            using (UserConfig cfg = new UserConfig(ad.ajm.iek(), false, false)) {
                XJust = (TextJustify)cfg.Int(ad.ajm.iel(), 2);
                YJust = (TextJustify)cfg.Int(ad.ajm.iem(), 2);
                item = cfg.String(ad.ajm.ien(), ad.ajm.iej()).Replace(ad.ajm.hrq(), ad.ajm.dqb());
                this.savedlabels.Add(item);
                this.comboBox1.Items.Add(ad.ajm.hdq());
                string str2 = cfg.String(ad.ajm.hyo(), ad.ajm.dkb());
                if (str2 != ad.ajm.dkb()) {
                    string[] nameGroup1 = (str2).Split(new char[] { ';' });
                    this.comboBox1.Items.AddRange(nameGroup1);
                    str2 = cfg.String(ad.ajm.ieo(), ad.ajm.dkb());
                    nameGroup1 = (str2).Split(new char[] { '¨' });
                    foreach (string lbl in nameGroup1) {
                        this.savedlabels.Add(lbl.Replace(ad.ajm.hrq(), ad.ajm.dqb()));
                    }
                }
            }
            SetJustifyToolTip();
            this.comboBox1.SelectedIndex = 0;
            // Sheet extents are cached once so each part test can reject a sheet cheaply by
            // bounding box before the full geometry containment check.
            List<Pair<EntitySheet, Extents2d>> sheets = new List<Pair<EntitySheet, Extents2d>>();
            foreach (EntitySheet sh in CamAPI.FindAllSheets()) {
                sheets.Add(new Pair<EntitySheet, Extents2d>(sh, sh.Geometry.Extents));
            }
            this.dict = new Dictionary<LinkListNode<Entity>, string>();
            foreach (LinkListNode<Entity> itm in parts) {
                // The probe point starts as the first point of the part's first polygon, or the
                // midpoint of its first edge offset by -0.001 when edges exist. There is no break,
                // so when several sheets contain the point, the last one in FindAllSheets order
                // wins; parts with no polygons or no matching sheet keep the dkb value.
                Region2d arg = (itm.Data as EntityPart).ToRegion();
                this.dict[itm] = ad.ajm.dkb();
                if (arg.Count > 0) {
                    Point2d pnt = arg[0].Points[0];
                    if (arg[0].EdgeCount > 0) {
                        pnt = arg[0].Arc(0).Offset(-0.001).MidPoint;
                    }
                    foreach (Pair<EntitySheet, Extents2d> sh2 in sheets) {
                        if (sh2.Second.Contains(pnt) && sh2.First.Geometry.Contains(pnt)) {
                            this.dict[itm] = sh2.First.Name;
                        }
                    }
                }
            }
            // This second pass must follow the dict fill above, since CreateName reads dict for
            // every part.
            foreach (LinkListNode<Entity> itm in parts) {
                EntityPart prt = itm.Data as EntityPart;
                // A new label is created only when the part has none and the default template
                // differs from the dkb value; labels that already exist keep their text and only
                // have their displayed name rebuilt.
                if (prt.Labels.Count <= 0) {
                    if (item != ad.ajm.dkb()) {
                        prt.Labels.Add(new PartLabel(item, this.CreateName(item, itm), new Point2d(0.0, 0.0), null));
                        this.PlaceLabel(prt);
                    }
                } else {
                    foreach (PartLabel lbl2 in prt.Labels) {
                        lbl2.LabelName = this.CreateName(lbl2.LabelString, itm);
                    }
                }
            }
        }

        /// <summary>
        /// The vertical setting reuses TextJustify: Left means bottom, Center means centre and
        /// anything else top. The same mapping is used by the nine menu handlers below.
        /// </summary>
        private void SetJustifyToolTip() {
            string toolTipString = ad.ajm.dkb();
            if (YJust == TextJustify.Left) {
                toolTipString = toolTipString + LTF.Bottom;
            } else if (YJust == TextJustify.Center) {
                toolTipString = toolTipString + LTF.Center;
            } else {
                toolTipString = toolTipString + LTF.Top;
            }
            toolTipString += ad.ajm.ieq();
            if (XJust == TextJustify.Left) {
                toolTipString = toolTipString + LTF.Left;
            } else if (XJust == TextJustify.Center) {
                toolTipString = toolTipString + LTF.Center;
            } else {
                toolTipString = toolTipString + LTF.Right;
            }
            this.toolTip1.SetToolTip(this.button9, toolTipString);
        }

        /// <summary>
        /// Expands a template for one part: the ier and iej tokens become the part's name and the
        /// ies and iet tokens become its sheet name from dict, and the result is trimmed.
        /// </summary>
        private string CreateName(string txt, LinkListNode<Entity> p) {
            EntityPart itm = p.Data as EntityPart;
            txt = txt.Replace(ad.ajm.ier(), itm.Part.Part.Name);
            txt = txt.Replace(ad.ajm.ies(), this.dict[p]);
            txt = txt.Replace(ad.ajm.iej(), itm.Part.Part.Name);
            txt = txt.Replace(ad.ajm.iet(), this.dict[p]);
            return txt.Trim();
        }

        /// <summary>
        /// Only the first label is placed. A centred text entity is built just to measure its
        /// extents. The part outline in sheet coordinates is offset by minus the text's
        /// half-diagonal, and the label centre goes to the centroid of the largest closed piece
        /// with an area of at least 1E-06. If no such piece exists, the whole part's centroid is
        /// used.
        /// </summary>
        private void PlaceLabel(EntityPart prt) {
            if (prt.Labels.Count <= 0) {
                return;
            }
            PartLabel lbl = prt.Labels[0];
            double hei = lbl.GetHeight(this.mac.LabelHeight);
            double ang = 0.0;
            if (this.mac.LabelDirection == 1) {
                // A LabelDirection of 1 rotates the text by a quarter turn (π/2 radians).
                ang = 1.5707963267948966;
            }
            EntityText t = new EntityText(this.mac.LabelFont, lbl.LabelName, lbl.LabelPos, ang, hei);
            t.XJustify = TextJustify.Center;
            t.YJustify = TextJustify.Center;
            Extents2d ext1 = t.Extents;
            Region2d reg = new Region2d(prt.Part.Part.Original);
            reg.Transform(prt.Matrix);
            Extents2d ext2 = reg.Extents;
            Point2d res = reg.Centroid;
            // Half-diagonal of the text box; for example, extents 20 by 6 give sqrt(10² + 3²),
            // about 10.44.
            double off = ext1.Center.Distance(ext1.BottomLeft);
            Region2d ps = PolyClip2d.Union(reg.PSOffset(-off), false, false);
            double max = double.MinValue;
            foreach (Poly2d itm in ps) {
                if (!itm.Open) {
                    double area = itm.Area;
                    if (area >= 1E-06) {
                        if (area > max) {
                            max = area;
                            Point2d pnt = itm.Centroid;
                            // A centroid can fall outside a concave piece, so the closest point on
                            // it is used instead.
                            if (!itm.Contains(pnt)) {
                                pnt = itm.ClosestPoint(itm.Centroid);
                            }
                            res = pnt;
                        }
                    }
                }
            }
            // Converts the chosen text centre into a base point, then maps it back through the
            // inverse part matrix so LabelPos is stored in the part's own coordinates.
            res -= (ext1.Center - t.BasePoint);
            res.Transform(prt.Matrix.Inverse);
            lbl.LabelPos = res;
        }

        /// <summary>
        /// Entry 0 is written under its own key. Names and texts from index 1 onward are joined
        /// with the ejy and ieu separators, and with only the default item both keys are set to the
        /// dkb value.
        /// </summary>
        private void LabelForm_FormClosing(object sender, FormClosingEventArgs e) {
            using (UserConfig cfg = new UserConfig(ad.ajm.iek(), false, false)) {
                cfg[ad.ajm.iel()] = (int)XJust;
                cfg[ad.ajm.iem()] = (int)YJust;
                cfg[ad.ajm.ien()] = this.savedlabels[0].Replace(ad.ajm.dqb(), ad.ajm.hrq());
                if (this.comboBox1.Items.Count > 1) {
                    string[] txts = new string[this.comboBox1.Items.Count - 1];
                    for (int i = 1; i < this.comboBox1.Items.Count; i++) {
                        txts[i - 1] = this.comboBox1.Items[i].ToString();
                    }
                    string txt = String.Join(ad.ajm.ejy(), txts);
                    cfg[ad.ajm.hyo()] = txt;
                    txts = new string[this.savedlabels.Count - 1];
                    for (int i = 1; i < this.savedlabels.Count; i++) {
                        txts[i - 1] = this.savedlabels[i].Replace(ad.ajm.dqb(), ad.ajm.hrq());
                    }
                    txt = String.Join(ad.ajm.ieu(), txts);
                    cfg[ad.ajm.ieo()] = txt;
                } else {
                    cfg[ad.ajm.hyo()] = ad.ajm.dkb();
                    cfg[ad.ajm.ieo()] = ad.ajm.dkb();
                }
            }
            this.res = 0;
        }

        /// <summary>
        /// Each action button hides the form rather than closing it, so the public res, template
        /// and height fields stay readable on this instance.
        /// </summary>
        private void button4_Click(object sender, EventArgs e) {
            this.res = 1;
            this.Visible = false;
        }

        private void button5_Click(object sender, EventArgs e) {
            this.res = 2;
            this.Visible = false;
        }

        private void button15_Click(object sender, EventArgs e) {
            if (this.comboBox1.SelectedIndex < 0) {
                return;
            }
            // Overwrites the template for the selected entry. Refresh forces the status label to
            // repaint, because Thread.Sleep blocks the UI thread for 300 ms and nothing else would
            // redraw it.
            this.savedlabels[this.comboBox1.SelectedIndex] = this.textBox1.Text;
            this.label2.Text = LTF.Save;
            this.label2.Refresh();
            System.Threading.Thread.Sleep(300);
            this.label2.Text = ad.ajm.dkb();
            this.label2.Refresh();
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e) {
            // The remove button stays disabled on entry 0, so the default template cannot be
            // deleted.
            this.button6.Enabled = this.comboBox1.SelectedIndex > 0;
            if (this.comboBox1.SelectedIndex < 0) {
                this.textBox1.Text = ad.ajm.dkb();
            } else {
                this.textBox1.Text = this.savedlabels[this.comboBox1.SelectedIndex];
            }
        }

        private void button7_Click(object sender, EventArgs e) {
            string name = ad.ajm.dkb();
            if (InputStringForm.Show(LTF.Name, ad.ajm.dkb(), ref name, false, false, false)) {
                // Semicolons are swapped for commas because the name list is split on ';' when it
                // is loaded.
                name = name.Replace(';', ',');
                int i = this.comboBox1.Items.Add(name);
                this.savedlabels.Add(this.textBox1.Text);
                this.comboBox1.SelectedIndex = i;
            }
        }

        /// <summary>
        /// Removes the item and its template at the same index, then selects the next one, or the
        /// previous one when the last was removed. For example, with 3 items, removing index 2
        /// leaves 2 items and selects index 1. Since index is at least 1 here, it never drops below
        /// 0.
        /// </summary>
        private void button6_Click(object sender, EventArgs e) {
            int index = this.comboBox1.SelectedIndex;
            if (index > 0) {
                this.comboBox1.Items.RemoveAt(index);
                this.savedlabels.RemoveAt(index);
                if (index >= this.comboBox1.Items.Count) {
                    index--;
                }
                if (index >= 0) {
                    this.comboBox1.SelectedIndex = index;
                }
            }
        }

        private void button3_Click(object sender, EventArgs e) {
            this.res = 3;
            this.Visible = false;
        }

        private void button10_Click(object sender, EventArgs e) {
            this.res = 4;
            this.Visible = false;
        }

        private void button8_Click(object sender, EventArgs e) {
            // The template is taken trimmed, and the form is hidden only when it differs from the
            // dkb value; otherwise the click does nothing apart from updating height.
            this.template = this.textBox1.Text.Trim();
            if (Calc.Equals(this.DistanceEdit.Value, this.mac.LabelHeight)) {
                this.height = null;
            } else {
                this.height = this.DistanceEdit.Value;
            }
            if (this.template != ad.ajm.dkb()) {
                this.res = 5;
                this.Visible = false;
            }
        }

        /// <summary>
        /// Same steps as button8_Click, but sets result code 6.
        /// </summary>
        private void button11_Click(object sender, EventArgs e) {
            this.template = this.textBox1.Text.Trim();
            if (Calc.Equals(this.DistanceEdit.Value, this.mac.LabelHeight)) {
                this.height = null;
            } else {
                this.height = this.DistanceEdit.Value;
            }
            if (this.template != ad.ajm.dkb()) {
                this.res = 6;
                this.Visible = false;
            }
        }

        private void button2_Click(object sender, EventArgs e) {
            this.res = 7;
            this.Visible = false;
        }

        /// <summary>
        /// Only a left click opens a menu of the nine vertical/horizontal combinations at the mouse
        /// position; each item sets both justifications and updates the tooltip.
        /// </summary>
        private void button9_MouseDown(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                ToolStripMenuItem ti7 = new ToolStripMenuItem(ad.ajm.iev(), null, BottomLeft);
                ToolStripMenuItem ti8 = new ToolStripMenuItem(ad.ajm.iew(), null, BottomCenter);
                ToolStripMenuItem ti9 = new ToolStripMenuItem(ad.ajm.iex(), null, BottomRight);
                ToolStripMenuItem jj1 = new ToolStripMenuItem(ad.ajm.iey(), null, CenterLeft);
                ToolStripMenuItem jj2 = new ToolStripMenuItem(ad.ajm.iez(), null, CenterCenter);
                ToolStripMenuItem jj3 = new ToolStripMenuItem(ad.ajm.ifa(), null, CenterRight);
                ToolStripMenuItem jj4 = new ToolStripMenuItem(ad.ajm.ifb(), null, TopLeft);
                ToolStripMenuItem jj5 = new ToolStripMenuItem(ad.ajm.ifc(), null, TopCenter);
                ToolStripMenuItem jj6 = new ToolStripMenuItem(ad.ajm.ifd(), null, TopRight);
                new ContextMenuStrip {
                    ShowCheckMargin = false,
                    ShowImageMargin = false,
                    Items = { ti7, ti8, ti9, jj1, jj2, jj3, jj4, jj5, jj6 }
                }.Show(this.button9, e.Location, ToolStripDropDownDirection.Default);
            }
        }

        /// <summary>
        /// "Top" is stored as TextJustify.Right in YJust, matching the mapping in
        /// SetJustifyToolTip.
        /// </summary>
        private void TopRight(object sender, EventArgs e) {
            YJust = TextJustify.Right;
            XJust = TextJustify.Right;
            this.toolTip1.SetToolTip(this.button9, LTF.Top + ad.ajm.ieq() + LTF.Right);
        }

        private void TopCenter(object sender, EventArgs e) {
            YJust = TextJustify.Right;
            XJust = TextJustify.Center;
            this.toolTip1.SetToolTip(this.button9, LTF.Top + ad.ajm.ieq() + LTF.Center);
        }

        private void TopLeft(object sender, EventArgs e) {
            YJust = TextJustify.Right;
            XJust = TextJustify.Left;
            this.toolTip1.SetToolTip(this.button9, LTF.Top + ad.ajm.ieq() + LTF.Left);
        }

        private void CenterRight(object sender, EventArgs e) {
            YJust = TextJustify.Center;
            XJust = TextJustify.Right;
            this.toolTip1.SetToolTip(this.button9, LTF.Center + ad.ajm.ieq() + LTF.Right);
        }

        private void CenterCenter(object sender, EventArgs e) {
            YJust = TextJustify.Center;
            XJust = TextJustify.Center;
            this.toolTip1.SetToolTip(this.button9, LTF.Center + ad.ajm.ieq() + LTF.Center);
        }

        private void CenterLeft(object sender, EventArgs e) {
            YJust = TextJustify.Center;
            XJust = TextJustify.Left;
            this.toolTip1.SetToolTip(this.button9, LTF.Center + ad.ajm.ieq() + LTF.Left);
        }

        private void BottomRight(object sender, EventArgs e) {
            YJust = TextJustify.Left;
            XJust = TextJustify.Right;
            this.toolTip1.SetToolTip(this.button9, LTF.Bottom + ad.ajm.ieq() + LTF.Right);
        }

        private void BottomCenter(object sender, EventArgs e) {
            YJust = TextJustify.Left;
            XJust = TextJustify.Center;
            this.toolTip1.SetToolTip(this.button9, LTF.Bottom + ad.ajm.ieq() + LTF.Center);
        }

        private void BottomLeft(object sender, EventArgs e) {
            YJust = TextJustify.Left;
            XJust = TextJustify.Left;
            this.toolTip1.SetToolTip(this.button9, LTF.Bottom + ad.ajm.ieq() + LTF.Left);
        }

        /// <summary>
        /// Appends the ife token at the end of the text, not at the caret.
        /// </summary>
        private void button12_Click(object sender, EventArgs e) {
            this.textBox1.Text += ad.ajm.ife();
        }

        /// <summary>
        /// Appends the iej token, which CreateName replaces with the part name.
        /// </summary>
        private void button14_Click(object sender, EventArgs e) {
            this.textBox1.Text += ad.ajm.iej();
        }

        /// <summary>
        /// Appends the iet token, which CreateName replaces with the sheet name.
        /// </summary>
        private void button13_Click(object sender, EventArgs e) {
            this.textBox1.Text += ad.ajm.iet();
        }

        private void groupBox1_Enter(object sender, EventArgs e) {
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls from resources and wires their handlers. button1 is
        /// both a Cancel button and the form's CancelButton, so Escape closes the dialog. The
        /// resource item added to comboBox1 here is cleared when the form is shown.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LabelForm));
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.button5 = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.button7 = new System.Windows.Forms.Button();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.button10 = new System.Windows.Forms.Button();
            this.button11 = new System.Windows.Forms.Button();
            this.button15 = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.button12 = new System.Windows.Forms.Button();
            this.button9 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.button3 = new System.Windows.Forms.Button();
            this.button8 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.button13 = new System.Windows.Forms.Button();
            this.button14 = new System.Windows.Forms.Button();
            this.DistanceEdit = new DALVEREX.DORROTRA.UniEdit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            //textBox1
            this.textBox1.AcceptsReturn = true;
            resources.ApplyResources(this.textBox1, ad.ajm.elw());
            this.textBox1.Name = ad.ajm.elw();
            //button1
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button1, ad.ajm.dlc());
            this.button1.Name = ad.ajm.dlc();
            this.button1.UseVisualStyleBackColor = true;
            //button4
            resources.ApplyResources(this.button4, ad.ajm.dkt());
            this.button4.Name = ad.ajm.dkt();
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button4_Click);
            //button5
            resources.ApplyResources(this.button5, ad.ajm.dti());
            this.button5.Name = ad.ajm.dti();
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            //button6
            resources.ApplyResources(this.button6, ad.ajm.dks());
            this.button6.Name = ad.ajm.dks();
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += new System.EventHandler(this.button6_Click);
            //button7
            resources.ApplyResources(this.button7, ad.ajm.flm());
            this.button7.Name = ad.ajm.flm();
            this.button7.UseVisualStyleBackColor = true;
            this.button7.Click += new System.EventHandler(this.button7_Click);
            //comboBox1
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            resources.GetString(ad.ajm.dws())});
            resources.ApplyResources(this.comboBox1, ad.ajm.dwy());
            this.comboBox1.Name = ad.ajm.dwy();
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            //button10
            resources.ApplyResources(this.button10, ad.ajm.ghs());
            this.button10.Name = ad.ajm.ghs();
            this.button10.UseVisualStyleBackColor = true;
            this.button10.Click += new System.EventHandler(this.button10_Click);
            //button11
            resources.ApplyResources(this.button11, ad.ajm.dtc());
            this.button11.Name = ad.ajm.dtc();
            this.button11.UseVisualStyleBackColor = true;
            this.button11.Click += new System.EventHandler(this.button11_Click);
            //button15
            this.button15.Image = global::DALVEREX.DORROTRA.Glyphs.save;
            resources.ApplyResources(this.button15, ad.ajm.dxj());
            this.button15.Name = ad.ajm.dxj();
            this.button15.UseVisualStyleBackColor = true;
            this.button15.Click += new System.EventHandler(this.button15_Click);
            //groupBox1
            this.groupBox1.Controls.Add(this.button14);
            this.groupBox1.Controls.Add(this.button13);
            this.groupBox1.Controls.Add(this.button12);
            this.groupBox1.Controls.Add(this.button9);
            this.groupBox1.Controls.Add(this.button2);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.button10);
            this.groupBox1.Controls.Add(this.button3);
            this.groupBox1.Controls.Add(this.button8);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.comboBox1);
            this.groupBox1.Controls.Add(this.DistanceEdit);
            this.groupBox1.Controls.Add(this.button7);
            this.groupBox1.Controls.Add(this.button15);
            this.groupBox1.Controls.Add(this.button6);
            this.groupBox1.Controls.Add(this.button11);
            this.groupBox1.Controls.Add(this.textBox1);
            resources.ApplyResources(this.groupBox1, ad.ajm.dte());
            this.groupBox1.Name = ad.ajm.dte();
            this.groupBox1.TabStop = false;
            this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
            //button12
            resources.ApplyResources(this.button12, ad.ajm.dtb());
            this.button12.Name = ad.ajm.dtb();
            this.button12.UseVisualStyleBackColor = true;
            this.button12.Click += new System.EventHandler(this.button12_Click);
            //button9
            resources.ApplyResources(this.button9, ad.ajm.dxw());
            this.button9.Name = ad.ajm.dxw();
            this.button9.UseVisualStyleBackColor = true;
            this.button9.MouseDown += new System.Windows.Forms.MouseEventHandler(this.button9_MouseDown);
            //button2
            resources.ApplyResources(this.button2, ad.ajm.dky());
            this.button2.Name = ad.ajm.dky();
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            //label2
            resources.ApplyResources(this.label2, ad.ajm.dtj());
            this.label2.Name = ad.ajm.dtj();
            //button3
            this.button3.Image = global::DALVEREX.DORROTRA.Glyphs.Pick;
            resources.ApplyResources(this.button3, ad.ajm.dku());
            this.button3.Name = ad.ajm.dku();
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            //button8
            resources.ApplyResources(this.button8, ad.ajm.fyr());
            this.button8.Name = ad.ajm.fyr();
            this.button8.UseVisualStyleBackColor = true;
            this.button8.Click += new System.EventHandler(this.button8_Click);
            //label1
            resources.ApplyResources(this.label1, ad.ajm.dlb());
            this.label1.Name = ad.ajm.dlb();
            //groupBox2
            this.groupBox2.Controls.Add(this.button4);
            this.groupBox2.Controls.Add(this.button5);
            resources.ApplyResources(this.groupBox2, ad.ajm.dxl());
            this.groupBox2.Name = ad.ajm.dxl();
            this.groupBox2.TabStop = false;
            //button13
            resources.ApplyResources(this.button13, ad.ajm.dxv());
            this.button13.Name = ad.ajm.dxv();
            this.button13.UseVisualStyleBackColor = true;
            this.button13.Click += new System.EventHandler(this.button13_Click);
            //button14
            resources.ApplyResources(this.button14, ad.ajm.dyr());
            this.button14.Name = ad.ajm.dyr();
            this.button14.UseVisualStyleBackColor = true;
            this.button14.Click += new System.EventHandler(this.button14_Click);
            //DistanceEdit
            this.DistanceEdit.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
            this.DistanceEdit.DefaultColor = System.Drawing.Color.Blue;
            this.DistanceEdit.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.DistanceEdit.EditValue = 0D;
            resources.ApplyResources(this.DistanceEdit, ad.ajm.ftx());
            this.DistanceEdit.Name = ad.ajm.ftx();
            this.DistanceEdit.SuffixMode = true;
            this.DistanceEdit.TextBackColor = System.Drawing.SystemColors.Window;
            this.DistanceEdit.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.DistanceEdit.USEditUnit = DALVEREX.DORROTRA.UnitType.DefaultLinearUnits;
            this.DistanceEdit.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            //LabelForm
            resources.ApplyResources(this, ad.ajm.dlf());
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button1;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = ad.ajm.iff();
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LabelForm_FormClosing);
            this.Shown += new System.EventHandler(this.LabelForm_Shown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
