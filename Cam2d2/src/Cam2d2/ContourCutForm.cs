/*
 * Shows per-machine settings for automatic contour cutting and hands the result back through
 * public fields. These cover tool compensation side, lead types for external, internal, corner and
 * alternative contours, sort and start-position choices, and scripted leads with a gap mode. On
 * Load it fetches the current material and machine from CamAPI, fills the combos and restores
 * earlier choices from a UserConfig section named by ad.ajm.hdp() plus the machine name; Shown
 * then sets enable states and the default button. Each action button runs SaveSettings, which
 * copies the controls into the public fields, writes them back to that section and to the machine,
 * and sets DialogResult. Named lead profiles live in a separate UserConfig section, managed
 * through two context menus that share one flag deciding when the profile menu may close.
 */
namespace Cam2d2
{
    using DALVEREX;
    using DALVEREX.Genamo;
    using DALVEREX.DORROTRA;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// The public fields hold the dialog's result: SaveSettings fills most of them from the
    /// controls, while TabX, TabY, their sizes, LeadFac and PreferBlind come from the machine on
    /// Load and from the automatic-leads editor.
    /// </summary>
    public class ContourCutForm : Form
    {
        private IContainer components;
        public bool CollisionDetect;
        private Button CancelBtn;
        public int Comp;
        /// <summary>
        /// Selected index of comboExternal, 0 to 3 as filled by FillToolCombo: 0 and 1 compensate,
        /// 2 and 3 do not; read by CompensateOnExternals and ExternalDirection.
        /// </summary>
        public int CompExt;
        /// <summary>
        /// Selected index of comboInternal with the same 0 to 3 layout; read by
        /// CompensateOnInternals and InternalDirection.
        /// </summary>
        public int CompInt;
        public int Contour;
        public bool EnableAlternative;
        public bool EnableCorner;
        public bool EnableExternal;
        public bool EnableInternal;
        /// <summary>
        /// 0, 1 or 2 for radioButton1, radioButton2 or anything else; the default 2 matches
        /// radioButton3 starting checked.
        /// </summary>
        public int GapMode = 2;
        private GroupBox groupBox1;
        private GroupBox groupBox4;
        private LeadCombo leadExternal;
        private LeadCombo leadCorner;
        private GroupBox groupBox3;
        private LeadCombo leadInternal;
        private GroupBox groupBox5;
        private LeadCombo leadAlternative;
        private CheckBox checkBox1;
        private CheckBox checkBox4;
        private CheckBox checkBox2;
        private CheckBox checkBox5;
        private ComboBox comboExternal;
        private ComboBox comboInternal;
        public Lead LeadAlternative;
        public Lead LeadCorner;
        public Lead LeadExternal;
        public Lead LeadInternal;
        /// <summary>
        /// Text of the lead script file, read by SaveSettings only when scripted leads are in use.
        /// </summary>
        public string Script = ad.ajm.dkb();
        /// <summary>
        /// Path of the lead script, taken from the machine's LeadAlgorithmFile on both Load and
        /// Shown.
        /// </summary>
        public string LeadScript = ad.ajm.dkb();
        private Machine2 mac;
        private Material2 mat;
        private GroupBox groupBox2;
        private Button AutoBtn;
        private ComboBox comboSort;
        private Label label1;
        private Button SingleBtn;
        private CheckBox checkBox7;
        private Label label2;
        private ComboBox comboContour;
        public int Sort;
        private Button button1;
        public bool UseScript;
        private CheckBox checkBox3;
        private CheckBox ScriptedLeads;
        private ToolTip toolTip1;
        private CheckBox AllHolesFirst;
        private Label label4;
        public bool HolesFirst;
        public bool PrefCorner;
        public bool Single;
        /// <summary>
        /// Default 15; restored on Load, edited through AutomaticLeadsForm and persisted by
        /// SaveSettings.
        /// </summary>
        public int LeadFac = 15;
        public int OuterPlacement;
        private PictureBox pictureBox2;
        private PictureBox pictureBox1;
        private Label label6;
        private Label label5;
        public LeadPosEnum PosOuter;
        public LeadPosEnum PosHole;
        public bool PosAlignOuter;
        public bool PosAlignHole;
        private ComboBox PosInternal;
        private ComboBox PosExternal;
        private ImageList imageList1;
        public bool TabX;
        public bool TabY;
        public double TabXSize = 50.0;
        public double TabYSize = 50.0;
        public bool PreferBlind;
        private UniEdit Gap;
        public bool ConnectToPart;
        private Button FreeBtn;
        public bool Free;
        public bool Bridge;
        private GroupBox groupBox6;
        private RadioButton radioButton3;
        private RadioButton radioButton2;
        private RadioButton radioButton1;
        private Button button14;
        private ContextMenuStrip LeadProfileMenu;
        /// <summary>
        /// When false, the next Closing of LeadProfileMenu is cancelled; DeleteProfileMouseDown
        /// clears it so the profile list stays open behind the delete menu, and every Closing and
        /// DeleteProfileMenu_Closed set it back to true.
        /// </summary>
        private bool leadprofilescanclose = true;
        private CheckBox PreferCorner;
        private ContextMenuStrip DeleteProfileMenu;
        /// <summary>
        /// Profile item right-clicked last; both entries of the delete menu act on it.
        /// </summary>
        private ToolStripItem profiletodelete;
        private Button EditSortBtn;

        /// <summary>
        /// With hidebtns true, AutoBtn and SingleBtn are hidden. The form is placed at the top-left
        /// of the working area of the screen showing the main form. Both context menus are built
        /// here; the profile menu's first item is Save, which LeadProfileMenu_Opening keeps while
        /// it rebuilds the rest.
        /// </summary>
        public ContourCutForm(bool hidebtns = false)
        {
            this.InitializeComponent();
            Translator.TranslateForm(this, true);
            this.label4.Text = ad.ajm.dkb();
            if (hidebtns)
            {
                this.AutoBtn.Visible = this.SingleBtn.Visible = false;
            }
            Rectangle mybounds = Screen.FromControl(Program.MainForm).WorkingArea;
            Location = mybounds.Location;
            this.LeadProfileMenu = new ContextMenuStrip();
            this.LeadProfileMenu.Opening += this.LeadProfileMenu_Opening;
            this.LeadProfileMenu.Items.Add(LTF.Save).Click += SaveProfileClick;
            this.LeadProfileMenu.Closing += this.LeadProfileMenu_Closing;
            this.DeleteProfileMenu = new ContextMenuStrip();
            this.DeleteProfileMenu.Items.Add(LTF.Delete).Click += DeleteLeadProfileClick;
            this.DeleteProfileMenu.Items.Add(LTF.Save).Click += SaveLeadProfileClick;
            this.DeleteProfileMenu.Closed += this.DeleteProfileMenu_Closed;
            // Each lead combo gets its ltype here, before Load populates it; internal and
            // alternative share the same value.
            this.leadExternal.ltype = 0;
            this.leadCorner.ltype = 1;
            this.leadInternal.ltype = 3;
            this.leadAlternative.ltype = 3;
        }

        /// <summary>
        /// Overwrites the right-clicked profile with the four current lead names only. The name is
        /// appended to the list again even though it is already there; LeadProfiles drops such
        /// repeats. Loading this shorter record through LoadProfileClick sets just the four lead
        /// combos, since every later field is guarded by a length check.
        /// </summary>
        private void SaveLeadProfileClick(object sender, EventArgs e)
        {
            if (profiletodelete != null)
            {
                string[] profiles = LeadProfiles;
                string pname = profiletodelete.Text;
                using (UserConfig uc = new UserConfig(ad.ajm.hdm(), false, false))
                {
                    uc[ad.ajm.hdn()] = uc.String(ad.ajm.hdn(), ad.ajm.dkb()) + (profiles.Length == 0 ? ad.ajm.dkb() : ad.ajm.ejy()) + pname;
                    string value = leadExternal.SelectedLead.Name + ad.ajm.ejy()
                     + leadInternal.SelectedLead.Name + ad.ajm.ejy()
                     + leadCorner.SelectedLead.Name + ad.ajm.ejy()
                     + leadAlternative.SelectedLead.Name;
                    uc[pname] = value;
                    label4.Text = pname;
                }
                this.LeadProfileMenu.Hide();
            }
        }

        /// <summary>
        /// Rebuilds the name list without the right-clicked profile and writes it back. Because the
        /// list comes from LeadProfiles, repeats are also dropped and the stored order becomes
        /// sorted. Only the list is rewritten; the value stored under the profile's own name is not
        /// touched here.
        /// </summary>
        private void DeleteLeadProfileClick(object sender, EventArgs e)
        {
            if (profiletodelete != null)
            {
                List<string> profiles = new List<string>();
                foreach (string p in LeadProfiles)
                {
                    if (p != profiletodelete.Text)
                    {
                        profiles.Add(p);
                    }
                }
                string names = string.Join(ad.ajm.ejy(), profiles.ToArray());
                using (UserConfig uc = new UserConfig(ad.ajm.hdm(), false, false))
                {
                    uc[ad.ajm.hdn()] = names;
                }
                // The reference is cleared after disposing the item, so a second click on either
                // delete-menu entry does nothing.
                profiletodelete.Dispose();
                profiletodelete = null;
            }
        }

        /// <summary>
        /// Once the delete menu is gone the profile menu may close again, and it takes focus and
        /// mouse capture back.
        /// </summary>
        private void DeleteProfileMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            this.leadprofilescanclose = true;
            this.LeadProfileMenu.Focus();
            this.LeadProfileMenu.Capture = true;
        }

        /// <summary>
        /// Cancels one close while a delete menu is pending, then re-arms the flag so the following
        /// attempt closes normally.
        /// </summary>
        private void LeadProfileMenu_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            e.Cancel = !this.leadprofilescanclose;
            this.leadprofilescanclose = true;
        }

        /// <summary>
        /// Rebuilds the menu every time it opens: all items after the first (Save) are removed,
        /// then a separator and one item per stored profile are added if any exist. Each profile
        /// item loads on click and opens the delete menu on right mouse down.
        /// </summary>
        private void LeadProfileMenu_Opening(object sender, CancelEventArgs e)
        {
            while (this.LeadProfileMenu.Items.Count > 1)
            {
                this.LeadProfileMenu.Items.RemoveAt(this.LeadProfileMenu.Items.Count - 1);
            }
            string[] profiles = LeadProfiles;
            if (profiles.Length != 0)
            {
                this.LeadProfileMenu.Items.Add(new ToolStripSeparator());
                foreach (string name in profiles)
                {
                    ToolStripItem tsi = this.LeadProfileMenu.Items.Add(name);
                    tsi.MouseDown += this.DeleteProfileMouseDown;
                    tsi.Click += this.LoadProfileClick;
                }
            }
        }

        /// <summary>
        /// Reads the record stored under the clicked item's text, falling back to ad.ajm.hdo() when
        /// absent, splits it on ';' and applies fields by position in the order SaveProfileClick
        /// writes them. Each field is applied only if the record is long enough, so a record of
        /// four fields sets only the leads. Flags count as on when equal to ad.ajm.dmx(); index
        /// fields go through int.Parse, which throws on non-numeric text.
        /// </summary>
        private void LoadProfileClick(object sender, EventArgs e)
        {
            ToolStripItem tsi = sender as ToolStripItem;
            if (tsi != null)
            {
                using (UserConfig uc = new UserConfig(ad.ajm.hdm(), false, false))
                {
                    string[] parts = uc.String(tsi.Text, ad.ajm.hdo()).Split(new char[] { ';' });
                    if (parts.Length >= 1) this.leadExternal.SetLead(parts[0]);
                    if (parts.Length >= 2) this.leadInternal.SetLead(parts[1]);
                    if (parts.Length >= 3) this.leadCorner.SetLead(parts[2]);
                    if (parts.Length >= 4) this.leadAlternative.SetLead(parts[3]);
                    if (parts.Length >= 5) this.checkBox1.Checked = parts[4] == ad.ajm.dmx();
                    if (parts.Length >= 6) this.checkBox2.Checked = parts[5] == ad.ajm.dmx();
                    if (parts.Length >= 7) this.checkBox4.Checked = parts[6] == ad.ajm.dmx();
                    if (parts.Length >= 8) this.checkBox5.Checked = parts[7] == ad.ajm.dmx();
                    if (parts.Length >= 9) this.comboSort.SelectedIndex = int.Parse(parts[8]);
                    if (parts.Length >= 10) this.PosExternal.SelectedIndex = int.Parse(parts[9]);
                    if (parts.Length >= 11) this.comboContour.SelectedIndex = int.Parse(parts[10]);
                    if (parts.Length >= 12) this.PosInternal.SelectedIndex = int.Parse(parts[11]);
                    if (parts.Length >= 13) this.AllHolesFirst.Checked = parts[12] == ad.ajm.dmx();
                    if (parts.Length >= 14) this.checkBox3.Checked = parts[13] == ad.ajm.dmx();
                    if (parts.Length >= 15) this.checkBox7.Checked = parts[14] == ad.ajm.dmx();
                    if (parts.Length >= 16) this.comboInternal.SelectedIndex = int.Parse(parts[15]);
                    if (parts.Length >= 17) this.comboExternal.SelectedIndex = int.Parse(parts[16]);
                    this.label4.Text = tsi.Text;
                }
            }
        }

        /// <summary>
        /// Asks for a name and stores all seventeen settings under it, appending the name to the
        /// list kept under ad.ajm.hdn().
        /// </summary>
        private void SaveProfileClick(object sender, EventArgs e)
        {
            string name = ad.ajm.dkb();
            // Read before the prompt; only its length is used, to choose between ad.ajm.dkb() and
            // the ad.ajm.ejy() separator in front of the new name.
            string[] names = LeadProfiles;
            if (!InputStringForm.Show(LTF.Name, ad.ajm.dkb(), ref name, true, false, false)) return;
            name = name.Trim();
            // A name containing ';' would split into two entries when the list is read back. A
            // name equal to the ad.ajm.hdn() key would overwrite the list itself, because each
            // profile is stored under its own name in the same section.
            if (name == ad.ajm.dkb() || name.Contains(';') || name== ad.ajm.hdn())
            {
                MessageBox.Show(LTF.InvalidValue);
                return;
            }
            using (UserConfig uc = new UserConfig(ad.ajm.hdm(), false, false))
            {
                // An existing name is appended again rather than replaced; the record below
                // overwrites the old one and LeadProfiles removes the repeat.
                uc[ad.ajm.hdn()] = uc.String(ad.ajm.hdn(), ad.ajm.dkb()) + (names.Length == 0 ? ad.ajm.dkb() : ad.ajm.ejy()) + name;
                // Field order here is the order LoadProfileClick reads: four leads, four enable
                // flags, sort, outer position, contour, hole position, holes-first, checkBox3,
                // checkBox7, internal tool, external tool. New fields belong at the end in both
                // places so older records stay readable.
                string value = leadExternal.SelectedLead.Name + ad.ajm.ejy()
             + leadInternal.SelectedLead.Name + ad.ajm.ejy()
             + leadCorner.SelectedLead.Name + ad.ajm.ejy()
             + leadAlternative.SelectedLead.Name + ad.ajm.ejy()
             + (this.checkBox1.Checked ? ad.ajm.dmx() : ad.ajm.dmw()) + ad.ajm.ejy()
             + (this.checkBox2.Checked ? ad.ajm.dmx() : ad.ajm.dmw()) + ad.ajm.ejy()
             + (this.checkBox4.Checked ? ad.ajm.dmx() : ad.ajm.dmw()) + ad.ajm.ejy()
             + (this.checkBox5.Checked ? ad.ajm.dmx() : ad.ajm.dmw()) + ad.ajm.ejy()
             + this.comboSort.SelectedIndex.ToString() + ad.ajm.ejy()
             + this.PosExternal.SelectedIndex.ToString() + ad.ajm.ejy()
             + this.comboContour.SelectedIndex.ToString() + ad.ajm.ejy()
             + this.PosInternal.SelectedIndex.ToString() + ad.ajm.ejy()
             + (this.AllHolesFirst.Checked ? ad.ajm.dmx() : ad.ajm.dmw()) + ad.ajm.ejy()
             + (this.checkBox3.Checked ? ad.ajm.dmx() : ad.ajm.dmw()) + ad.ajm.ejy()
             + (this.checkBox7.Checked ? ad.ajm.dmx() : ad.ajm.dmw()) + ad.ajm.ejy()
             + this.comboInternal.SelectedIndex.ToString() + ad.ajm.ejy()
             + this.comboExternal.SelectedIndex.ToString();
                uc[name] = value;
                label4.Text = name;
            }
        }

        /// <summary>
        /// Splits the stored list on ';' with empty entries removed, keeps the first of any
        /// repeated names, then sorts case-insensitively in the current culture. Example:
        /// "b;A;;b;c" gives A, b, c.
        /// </summary>
        private string[] LeadProfiles
        {
            get
            {
                string[] names;
                using (UserConfig uc = new UserConfig(ad.ajm.hdm(), false, false))
                {
                    names = uc.String(ad.ajm.hdn(), ad.ajm.dkb()).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                }
                Set<string> sev = new Set<string>();
                List<string> list = new List<string>();
                foreach (string s in names)
                {
                    if (!sev.Contains(s))
                    {
                        list.Add(s);
                        sev.Add(s);
                    }
                }
                list.Sort(StringComparer.CurrentCultureIgnoreCase);
                return list.ToArray();
            }
        }

        /// <summary>
        /// On a right mouse down over a profile item, remembers it, blocks the next close of the
        /// profile menu and shows the delete menu at the cursor; a left click is left to
        /// LoadProfileClick.
        /// </summary>
        private void DeleteProfileMouseDown(object sender, MouseEventArgs e)
        {
            ToolStripItem tsi = sender as ToolStripItem;
            if (e.Button == MouseButtons.Right && tsi != null)
            {
                this.profiletodelete = tsi;
                this.leadprofilescanclose = false;
                this.DeleteProfileMenu.Show(Cursor.Position);
            }
        }

        /// <summary>
        /// Runs for AutoBtn. It stores ad.ajm.hdq() as true in the machine section so that Shown
        /// makes AutoBtn the accept button next time, then saves and closes.
        /// </summary>
        private void OkBtn_Click(object sender, EventArgs e)
        {
            using (UserConfig u = new UserConfig(ad.ajm.hdp() + this.mac.Name, false, false))
            {
                u[ad.ajm.hdq()] = true;
            }
            this.SaveSettings();
            Close();
        }

        /// <summary>
        /// Copies the controls into the public fields, persists them per machine and on the machine
        /// object, and sets DialogResult to OK, which closes the form when it is shown modally. A
        /// caller that wants another result, as CancelBtn_Click does, sets it afterwards.
        /// </summary>
        public void SaveSettings()
        {
            this.Sort = this.comboSort.SelectedIndex;
            this.Contour = this.comboContour.SelectedIndex;
            this.EnableExternal = this.checkBox1.Checked;
            this.EnableInternal = this.checkBox2.Checked;
            this.EnableCorner = this.checkBox4.Checked;
            this.EnableAlternative = this.checkBox5.Checked;
            this.ConnectToPart = this.checkBox7.Checked;
            this.CollisionDetect = this.checkBox3.Checked;
            // AllHolesFirst is disabled while checkBox7 is checked, so in that case HolesFirst
            // stays false whatever the box shows.
            this.HolesFirst = this.AllHolesFirst.Enabled && this.AllHolesFirst.Checked;
            this.PrefCorner = PreferCorner.Checked;

            DialogResult = DialogResult.OK;
            this.CompExt = this.comboExternal.SelectedIndex;
            this.CompInt = this.comboInternal.SelectedIndex;
            this.LeadExternal = this.leadExternal.SelectedLead;
            this.LeadInternal = this.leadInternal.SelectedLead;
            this.LeadCorner = this.leadCorner.SelectedLead;
            this.LeadAlternative = this.leadAlternative.SelectedLead;

            this.UseScript = this.ScriptedLeads.Checked;
            this.GapMode = this.radioButton1.Checked ? 0 : this.radioButton2.Checked ? 1 : 2;
            // The position combos each have ten entries, and their indices are cast straight to
            // LeadPosEnum.
            this.PosOuter = (LeadPosEnum)this.PosExternal.SelectedIndex;
            this.PosHole = (LeadPosEnum)this.PosInternal.SelectedIndex;

            if (this.ScriptedLeads.Checked)
            {
                // The gap is copied to the material here only when scripted leads are on;
                // Gap_Validated already saves it on each edit.
                this.mat.LeadGap = this.Gap.Value;
            }
            // UseScript ends true only when the box is checked, the script file exists and its
            // text differs from ad.ajm.dkb(); when the file is not read, Script keeps its previous
            // value.
            if (this.UseScript && File.Exists(this.LeadScript))
            {
                this.Script = File.ReadAllText(this.LeadScript);
                if (this.Script == ad.ajm.dkb())
                {
                    this.UseScript = false;
                }
            }
            else
            {
                this.UseScript = false;
            }
            using (UserConfig ini = new UserConfig(ad.ajm.hdp() + this.mac.Name, false, false))
            {
                SaveLeads(ini, this.leadExternal, this.leadInternal, this.leadCorner, this.leadAlternative);
                SaveToolCombos(ini, this.comboExternal, this.comboInternal);
                ini[ad.ajm.flc()] = this.Sort;
                ini[ad.ajm.hds()] = this.Contour;
                ini[ad.ajm.hdt()] = this.OuterPlacement;
                ini[ad.ajm.hdu()] = this.EnableExternal;
                ini[ad.ajm.hdv()] = this.EnableInternal;
                ini[ad.ajm.hdw()] = this.EnableCorner;
                ini[ad.ajm.hdx()] = this.EnableAlternative;
                ini[ad.ajm.hdy()] = this.UseScript;
                ini[ad.ajm.hdz()] = this.GapMode;
                ini[ad.ajm.hea()] = this.LeadFac;
                ini[ad.ajm.heb()] = this.PosOuter;
                ini[ad.ajm.hec()] = this.PosHole;
                ini[ad.ajm.hed()] = this.PosAlignOuter;
                ini[ad.ajm.hee()] = this.PosAlignHole;
                // This overwrites the UseScript value written just above, so while the checkbox is
                // enabled the stored flag follows the checkbox rather than the file checks.
                if (this.ScriptedLeads.Enabled)
                {
                    ini[ad.ajm.hdy()] = this.ScriptedLeads.Checked;
                }
                ini[ad.ajm.hef()] = this.PreferCorner.Checked;
            }
            // Values from the automatic-leads editor are stored on the machine and saved there,
            // not in the form's section.
            this.mac.TabX = this.TabX;
            this.mac.TabY = this.TabY;
            this.mac.TabXSize = this.TabXSize;
            this.mac.TabYSize = this.TabYSize;
            this.mac.PreferBlindLead = this.PreferBlind;
            this.mac.Save();

            // The temp var is cleared when checkBox7 is checked and set otherwise; Load checks it
            // as absent, so the choice lasts for the current drawing.
            CoreAPI.CurrentDrawing.SetTempVar(ad.ajm.heg(), this.checkBox7.Checked ? null : ad.ajm.dmx());
        }

        /// <summary>
        /// Settings are saved on cancel too; the result is then switched from the OK set by
        /// SaveSettings to Cancel.
        /// </summary>
        private void CancelBtn_Click(object sender, EventArgs e)
        {
            this.SaveSettings();
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// A lead combo is usable only while its contour kind is enabled and scripted leads are
        /// off; Auto and Single need external or internal enabled.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            this.leadExternal.Enabled = !this.ScriptedLeads.Checked && this.checkBox1.Checked;
            this.comboExternal.Enabled = this.checkBox1.Checked;
            this.AutoBtn.Enabled = this.checkBox1.Checked || this.checkBox2.Checked;
            this.SingleBtn.Enabled = this.checkBox1.Checked || this.checkBox2.Checked;
        }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            this.leadInternal.Enabled = !this.ScriptedLeads.Checked && this.checkBox2.Checked;
            this.comboInternal.Enabled = this.checkBox2.Checked;
            this.AutoBtn.Enabled = this.checkBox1.Checked || this.checkBox2.Checked;
            this.SingleBtn.Enabled = this.checkBox1.Checked || this.checkBox2.Checked;
        }

        /// <summary>
        /// Same rule for corner leads; the action buttons do not depend on it.
        /// </summary>
        private void checkBox4_CheckedChanged(object sender, EventArgs e)
        {
            this.leadCorner.Enabled = !this.ScriptedLeads.Checked && this.checkBox4.Checked;
        }

        private void checkBox5_CheckedChanged(object sender, EventArgs e)
        {
            this.leadAlternative.Enabled = !this.ScriptedLeads.Checked && this.checkBox5.Checked;
        }

        /// <summary>
        /// Gets material and machine, fills the tool combos, populates the lead combos for the
        /// machine type, then restores stored choices from the machine section. The combos are
        /// filled before stored indices are applied, since SelectedIndex needs the items to exist.
        /// </summary>
        public void AutoForm_Load(object sender, EventArgs e)
        {
            CamAPI.GetMatMac(out this.mat, out this.mac);
            this.Single = false;
            this.Bridge = false;
            FillToolCombo(this.comboExternal, true);
            FillToolCombo(this.comboInternal, false);
            this.comboSort.SelectedIndex = 0;
            // Set on first and then overwritten from the stored value below, whose default is also
            // true.
            this.checkBox1.Checked = true;
            this.leadExternal.Populate((int)this.mac.Type);
            this.leadInternal.Populate((int)this.mac.Type);
            this.leadCorner.Populate((int)this.mac.Type);
            this.leadAlternative.Populate((int)this.mac.Type);
            bool scripted = false;
            using (UserConfig u = new UserConfig(ad.ajm.hdp() + this.mac.Name, false, false))
            {
                LoadLeads(u, this.leadExternal, this.leadInternal, this.leadCorner, this.leadAlternative);
                LoadToolCombos(u, this.comboExternal, this.comboInternal);
                LoadSortCombo(u,comboSort);
                this.Contour = u.Int(ad.ajm.hds(), 0);
                this.checkBox1.Checked = u.Bool(ad.ajm.hdu(), true);
                this.checkBox2.Checked = u.Bool(ad.ajm.hdv(), true);
                this.checkBox4.Checked = u.Bool(ad.ajm.hdw(), true);
                this.checkBox5.Checked = u.Bool(ad.ajm.hdx(), true);
                // The value is read and discarded; Shown reads it again to pick the accept button.
                u.Bool(ad.ajm.hdq(), true);
                scripted = u.Bool(ad.ajm.hdy(), false);
                // Stored positions default to index 8 for outer contours and 0 for holes.
                this.PosOuter = (LeadPosEnum)u.Int(ad.ajm.heb(), 8);
                this.PosHole = (LeadPosEnum)u.Int(ad.ajm.hec(), 0);
                this.PosAlignOuter = u.Bool(ad.ajm.hed(), false);
                this.PosAlignHole = u.Bool(ad.ajm.hee(), false);
                this.GapMode = u.Int(ad.ajm.hdz(), 2);
                this.LeadFac = u.Int(ad.ajm.hea(), 15);
                this.PreferCorner.Checked = u.Bool(ad.ajm.hef(), false);
            }
            this.comboContour.SelectedIndex = this.Contour;
            this.AutoBtn.Enabled = this.checkBox1.Checked || this.checkBox2.Checked;
            this.SingleBtn.Enabled = this.checkBox1.Checked || this.checkBox2.Checked;
            // The box is on unless the drawing carries the temp var that SaveSettings sets when it
            // was off.
            this.checkBox7.Checked = !CoreAPI.CurrentDrawing.HasTempVar(ad.ajm.heg());

            this.LeadScript = this.mac.LeadAlgorithmFile;
            this.ScriptedLeads.Enabled = File.Exists(this.LeadScript);
            this.toolTip1.SetToolTip(this.ScriptedLeads, this.LeadScript);
            // Scripted leads are restored only if the script file exists; & on two bools gives the
            // same result as &&.
            if (this.ScriptedLeads.Enabled & scripted)
            {
                this.ScriptedLeads.Checked = true;
            }
            
            this.PosExternal.SelectedIndex = (int)PosOuter;
            this.PosInternal.SelectedIndex = (int)PosHole;

            // One radio is checked for GapMode 0 to 2. A stored value outside that range leaves
            // all three unchecked, and Shown then derives GapMode 2.
            this.radioButton1.Checked = this.GapMode == 0;
            this.radioButton2.Checked = this.GapMode == 1;
            this.radioButton3.Checked = this.GapMode == 2;

            this.TabX = mac.TabX;
            this.TabY = mac.TabY;
            this.TabXSize = mac.TabXSize;
            this.TabYSize = mac.TabYSize;

            this.PreferBlind = mac.PreferBlindLead;
        }

        /// <summary>
        /// Fills four entries and selects the first. Indices 0 and 1 put the tool on the left or
        /// right; 2 and 3 have no compensation. The external list pairs left with CW and right with
        /// CCW, the internal list the reverse, and both end with CCW then CW.
        /// </summary>
        public static void FillToolCombo(ComboBox combo, bool external)
        {
            combo.Items.Clear();
            if (external)
            {
                combo.Items.Add(LTF.ToolOnLeft + ad.ajm.gdr() + LTF.CW + ad.ajm.dmo());
                combo.Items.Add(LTF.ToolOnRight + ad.ajm.gdr() + LTF.CCW + ad.ajm.dmo());
            }
            else
            {
                combo.Items.Add(LTF.ToolOnLeft + ad.ajm.gdr() + LTF.CCW + ad.ajm.dmo());
                combo.Items.Add(LTF.ToolOnRight + ad.ajm.gdr() + LTF.CW + ad.ajm.dmo());
            }
            combo.Items.Add(LTF.NoCompensation + ad.ajm.fis() + LTF.CCW);
            combo.Items.Add(LTF.NoCompensation + ad.ajm.fis() + LTF.CW);
            combo.SelectedIndex = 0;

        }
        /// <summary>
        /// Applies the stored sort index, default 0; comboSort must already hold its items.
        /// </summary>
        public static void LoadSortCombo(UserConfig u ,ComboBox comboSort)
        {
            comboSort.SelectedIndex = u.Int(ad.ajm.flc(), 0);

        }
        /// <summary>
        /// Restores both tool combos, default 0; FillToolCombo must run first so the index exists.
        /// </summary>
        public static void LoadToolCombos(UserConfig u, ComboBox cbExternal, ComboBox cbInternal)
        {
            cbExternal.SelectedIndex = u.Int(ad.ajm.heh(), 0);
            cbInternal.SelectedIndex = u.Int(ad.ajm.hei(), 0);

        }

        /// <summary>
        /// Picks default lead names for the machine type, then selects the stored name for each
        /// combo, or that default when none is stored. PLASMA and GAS share defaults, and the
        /// corner default is the same for all five listed types. Any other type keeps ad.ajm.dkb()
        /// for all four.
        /// </summary>
        public void LoadLeads(UserConfig u, LeadCombo leadExternal, LeadCombo leadInternal, LeadCombo leadCorner, LeadCombo leadAlternative)
        {
            string le = ad.ajm.dkb();
            string li = ad.ajm.dkb();
            string lc = ad.ajm.dkb();
            string la = ad.ajm.dkb();
            if (this.mac.Type == MachineType.MECHANICAL)
            {
                le = ad.ajm.hej();
                li = ad.ajm.hej();
                lc = ad.ajm.eci();
                la = ad.ajm.hek();
            }
            else if (this.mac.Type == MachineType.WATER)
            {
                le = ad.ajm.hel();
                li = ad.ajm.hel();
                lc = ad.ajm.eci();
                la = ad.ajm.hek();
            }
            else if (this.mac.Type == MachineType.PLASMA)
            {
                le = ad.ajm.hem();
                li = ad.ajm.hem();
                lc = ad.ajm.eci();
                la = ad.ajm.hen();
            }
            else if (this.mac.Type == MachineType.GAS)
            {
                le = ad.ajm.hem();
                li = ad.ajm.hem();
                lc = ad.ajm.eci();
                la = ad.ajm.hen();
            }
            else if (this.mac.Type == MachineType.LASER)
            {
                le = ad.ajm.heo();
                li = ad.ajm.heo();
                lc = ad.ajm.eci();
                la = ad.ajm.hen();
            }
            leadExternal.SetLead(u.String(ad.ajm.hep(), le));
            leadInternal.SetLead(u.String(ad.ajm.heq(), li));
            leadCorner.SetLead(u.String(ad.ajm.her(), lc));
            leadAlternative.SetLead(u.String(ad.ajm.hes(), la));
        }
        /// <summary>
        /// Stores each combo's selected lead by name under the same keys LoadLeads reads.
        /// </summary>
        public static void SaveLeads(UserConfig u, LeadCombo leadExternal, LeadCombo leadInternal, LeadCombo leadCorner, LeadCombo leadAlternative)
        {
            u[ad.ajm.hep()] = leadExternal.SelectedLead.Name;
            u[ad.ajm.heq()] = leadInternal.SelectedLead.Name;
            u[ad.ajm.her()] = leadCorner.SelectedLead.Name;
            u[ad.ajm.hes()] = leadAlternative.SelectedLead.Name;
        }

        /// <summary>
        /// Stores the tool indices under the keys LoadToolCombos reads.
        /// </summary>
        public static void SaveToolCombos(UserConfig u, ComboBox comboExternal, ComboBox comboInternal)
        {
            u[ad.ajm.heh()] = comboExternal.SelectedIndex;
            u[ad.ajm.hei()] = comboInternal.SelectedIndex;
        }

        /// <summary>
        /// Stores ad.ajm.hdq() as false so Shown prefers SingleBtn next time, saves, and sets
        /// Single; the button's own DialogResult closes the form.
        /// </summary>
        private void SingleBtn_Click(object sender, EventArgs e)
        {
            using (UserConfig u = new UserConfig(ad.ajm.hdp() + this.mac.Name, false, false))
            {
                u[ad.ajm.hdq()] = false;
            }
            this.SaveSettings();
            this.Single = true;
        }

        /// <summary>
        /// True for indices 0 and 1 of the external combo, the two tool-side entries.
        /// </summary>
        internal bool CompensateOnExternals()
        {
            return (this.CompExt < 2);
        }

        internal bool CompensateOnInternals()
        {
            return (this.CompInt < 2);
        }

        /// <summary>
        /// LeftHand for indices 1 and 3, the entries FillToolCombo labels CW in the internal list;
        /// RightHand for the CCW entries 0 and 2.
        /// </summary>
        internal Direction InternalDirection()
        {
            if ((this.CompInt == 1) || (this.CompInt == 3))
            {
                return Direction.LeftHand;
            }
            return Direction.RightHand;
        }
        /// <summary>
        /// LeftHand for indices 0 and 3, the CW entries of the external list; RightHand for 1 and
        /// 2. In both lists LeftHand thus goes with CW.
        /// </summary>
        internal Direction ExternalDirection()
        {
            if ((this.CompExt == 0) || (this.CompExt == 3))
            {
                return Direction.LeftHand;
            }
            return Direction.RightHand;
        }

        /// <summary>
        /// Saves settings and sets Bridge, which Load resets to false.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            SaveSettings();
            Bridge = true;
        }

        /// <summary>
        /// Wired to all four lead combos, so all four lists are rebuilt for the machine type
        /// whichever combo raised the event.
        /// </summary>
        private void leadExternal_OnLeadClick()
        {
            this.leadExternal.Populate((int)this.mac.Type);
            this.leadInternal.Populate((int)this.mac.Type);
            this.leadCorner.Populate((int)this.mac.Type);
            this.leadAlternative.Populate((int)this.mac.Type);
        }

        /// <summary>
        /// Runs after Load. AutoBtn becomes the accept button when it is enabled and ad.ajm.hdq()
        /// is true (its default); SingleBtn does when it is enabled and the flag is false;
        /// otherwise AcceptButton stays as InitializeComponent set it. It then reloads the script
        /// path, gap and scripted state and applies the enable rules that the CheckedChanged
        /// handlers keep afterwards.
        /// </summary>
        private void ContourCutForm_Shown(object sender, EventArgs e)
        {
            this.Free = false;
            // Editing the sort is offered only for sort index 1, as in
            // comboSort_SelectedIndexChanged.
            this.EditSortBtn.Enabled = this.comboSort.SelectedIndex == 1;
            bool hasauto = true;
            bool scripted = false;
            using (UserConfig u = new UserConfig(ad.ajm.hdp() + this.mac.Name, false, false))
            {
                hasauto = u.Bool(ad.ajm.hdq(), true);
                scripted = u.Bool(ad.ajm.hdy(), false);
            }
            if (this.AutoBtn.Enabled & hasauto)
            {
                this.AcceptButton = this.AutoBtn;
                this.AutoBtn.Focus();
            }
            else if (this.SingleBtn.Enabled && !hasauto)
            {
                this.AcceptButton = this.SingleBtn;
                this.SingleBtn.Focus();
            }
            this.LeadScript = this.mac.LeadAlgorithmFile;
            this.ScriptedLeads.Enabled = File.Exists(this.LeadScript);
            this.Gap.Value = this.mat.LeadGap;
            this.toolTip1.SetToolTip(this.ScriptedLeads, this.LeadScript);
            if (this.ScriptedLeads.Enabled & scripted)
            {
                this.ScriptedLeads.Checked = true;
            }
            this.leadExternal.Enabled = !this.ScriptedLeads.Checked && this.checkBox1.Checked;
            this.leadInternal.Enabled = !this.ScriptedLeads.Checked && this.checkBox2.Checked;
            this.leadCorner.Enabled = !this.ScriptedLeads.Checked && this.checkBox4.Checked;
            this.leadAlternative.Enabled = !this.ScriptedLeads.Checked && this.checkBox5.Checked;
            this.AllHolesFirst.Enabled = !this.checkBox7.Checked;

            // The gap field, the three gap-mode radios and the automatic-leads button are usable
            // only with scripted leads on.
            this.Gap.Enabled = this.radioButton1.Enabled = this.radioButton2.Enabled = this.radioButton3.Enabled = this.button14.Enabled = this.ScriptedLeads.Checked;
            // Recomputed because Load may have left all radios unchecked, which maps to 2.
            this.GapMode = this.radioButton1.Checked ? 0 : this.radioButton2.Checked ? 1 : 2;
        }

        /// <summary>
        /// With Ctrl held, hands the lead script to a user command and then checks again whether
        /// the file exists before enabling ScriptedLeads; otherwise opens the profile menu below
        /// the button.
        /// </summary>
        private void button1_Click_1(object sender, EventArgs e)
        {
            if (CoreAPI.IsControlDown())
            {
                MainForm.SetAppToRun(this.LeadScript,ad.ajm.dkb());
                Program.MainForm.InvokeUserCommand(ad.ajm.het(), true);
                this.ScriptedLeads.Enabled = File.Exists(this.LeadScript);
            }
            else
            {
                this.LeadProfileMenu.Show(this.button1, 0, this.button1.Height);
            }
        }

        /// <summary>
        /// Closing the dialog is refused while the profile menu is visible.
        /// </summary>
        private void ContourCutForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.LeadProfileMenu.Visible)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Reapplies the enable rules from Shown whenever the box changes.
        /// </summary>
        private void ScriptedLeads_CheckedChanged(object sender, EventArgs e)
        {
            this.leadExternal.Enabled = !this.ScriptedLeads.Checked && this.checkBox1.Checked;
            this.leadInternal.Enabled = !this.ScriptedLeads.Checked && this.checkBox2.Checked;
            this.leadCorner.Enabled = !this.ScriptedLeads.Checked && this.checkBox4.Checked;
            this.leadAlternative.Enabled = !this.ScriptedLeads.Checked && this.checkBox5.Checked;

            this.Gap.Enabled = this.radioButton1.Enabled = this.radioButton2.Enabled = this.radioButton3.Enabled = this.button14.Enabled = this.ScriptedLeads.Checked;
        }

        /// <summary>
        /// Holes-first ordering is offered only while checkBox7 is off; SaveSettings ignores it
        /// while disabled.
        /// </summary>
        private void checkBox7_CheckedChanged(object sender, EventArgs e)
        {
            this.AllHolesFirst.Enabled = !this.checkBox7.Checked;
        }
        private void button2_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The image list holds ten images, one per position entry, picked by the same index.
        /// </summary>
        private void PosExternal_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.pictureBox1.Image = this.imageList1.Images[this.PosExternal.SelectedIndex];
        }

        private void PosInternal_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.pictureBox2.Image = this.imageList1.Images[this.PosInternal.SelectedIndex];
        }

        /// <summary>
        /// Clicking the picture steps to the next position, wrapping 9 to 0; from no selection (-1)
        /// it goes to 0.
        /// </summary>
        private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            this.PosExternal.SelectedIndex = (this.PosExternal.SelectedIndex + 1) % 10;
        }

        private void pictureBox2_MouseDown(object sender, MouseEventArgs e)
        {
            this.PosInternal.SelectedIndex = (this.PosInternal.SelectedIndex + 1) % 10;
        }

        private void FreeBtn_Click(object sender, EventArgs e)
        {
            SaveSettings();
            Free = true;
        }

        /// <summary>
        /// Saves the gap to the material as soon as the field validates, whichever button later
        /// closes the form.
        /// </summary>
        private void Gap_Validated(object sender, EventArgs e)
        {
            this.mat.LeadGap = this.Gap.Value;
            this.mat.Save();
        }

        /// <summary>
        /// Shared by all three radios; the radio losing its check fires too, but the result depends
        /// only on which one is checked.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            GapMode = this.radioButton1.Checked ? 0 : this.radioButton2.Checked ? 1 : 2;
        }

        /// <summary>
        /// Edits LeadFac, the tab settings and PreferBlind in place through the ref arguments;
        /// SaveSettings persists them later.
        /// </summary>
        private void button14_Click(object sender, EventArgs e)
        {
            AutomaticLeadsForm.Apply(ref LeadFac, ref TabX, ref TabY, ref TabXSize, ref TabYSize, ref PreferBlind);
        }

        private void comboSort_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.EditSortBtn.Enabled = comboSort.SelectedIndex == 1;
        }

        /// <summary>
        /// Edits zig-zag sort options in the machine section; defaults apply when keys are absent,
        /// and nothing is written unless the dialog returns OK.
        /// </summary>
        private void EditSortBtn_Click(object sender, EventArgs e)
        {
            using (UserConfig ini = new UserConfig(ad.ajm.hdp() + this.mac.Name, false, false))
            {
                ZigZagForm zf = new ZigZagForm();
                zf.ZigZag = ini.Bool(ad.ajm.hct(), true);
                zf.Horizontal = ini.Bool(ad.ajm.heu(), true);
                zf.RegGrid = ini.Bool(ad.ajm.hcw(), false);
                zf.StartCorner = (SheetCorner)ini.Int(ad.ajm.hev(), 0);
                zf.RegAcc = ini.Real(ad.ajm.hcx(), 3.0);
                if (zf.ShowDialog() == DialogResult.OK)
                {
                    ini[ad.ajm.hct()] = zf.ZigZag;
                    ini[ad.ajm.heu()] = zf.Horizontal;
                    ini[ad.ajm.hev()] = zf.StartCorner;
                    ini[ad.ajm.hcw()] = zf.RegGrid;
                    ini[ad.ajm.hcx()] = zf.RegAcc;
                }
            }
        }

        /// <summary>
        /// Marks the external and corner leads as CCW for indices 1 and 2, the entries labelled CCW
        /// in the external list.
        /// </summary>
        private void comboExternal_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.leadExternal.ccw = this.comboExternal.SelectedIndex == 1 || this.comboExternal.SelectedIndex == 2;
            this.leadCorner.ccw = this.comboExternal.SelectedIndex == 1 || this.comboExternal.SelectedIndex == 2;
        }

        /// <summary>
        /// Marks the internal and alternative leads as CCW for indices 0 and 2, the CCW entries of
        /// the internal list.
        /// </summary>
        private void comboInternal_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.leadInternal.ccw = this.comboInternal.SelectedIndex == 0 || this.comboInternal.SelectedIndex == 2;
            this.leadAlternative.ccw = this.comboInternal.SelectedIndex == 0 || this.comboInternal.SelectedIndex == 2;

        }

        /// <summary>
        /// Replaces the tooltip text with its translation as it pops up. The handler is detached
        /// around SetToolTip and attached again, so it stays subscribed once.
        /// </summary>
        private void toolTip1_Popup(object sender, PopupEventArgs e)
        {
            this.toolTip1.Popup -= new PopupEventHandler(this.toolTip1_Popup);
            this.toolTip1.SetToolTip(e.AssociatedControl, Translator.GetString(this.toolTip1.GetToolTip(e.AssociatedControl)));
            this.toolTip1.Popup += new PopupEventHandler(this.toolTip1_Popup);
        }

        /// <summary>
        /// Disposes the component container, which owns the tooltip and the image list.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates the controls, applies resources and wires events. AutoBtn runs OkBtn_Click and
        /// button1 runs button1_Click_1. All three radios share radioButton1_CheckedChanged, and
        /// all four lead combos share leadExternal_OnLeadClick. checkBox1 to checkBox5 and
        /// radioButton3 start checked. AutoBtn and SingleBtn carry DialogResult.OK and CancelBtn
        /// carries Cancel; AutoBtn is the accept button and CancelBtn the cancel button.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Cam2d2.ContourCutForm));
            this.CancelBtn = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboExternal = new System.Windows.Forms.ComboBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.leadExternal = new Cam2d2.LeadCombo();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.checkBox4 = new System.Windows.Forms.CheckBox();
            this.leadCorner = new Cam2d2.LeadCombo();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.comboInternal = new System.Windows.Forms.ComboBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.leadInternal = new Cam2d2.LeadCombo();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.checkBox5 = new System.Windows.Forms.CheckBox();
            this.leadAlternative = new Cam2d2.LeadCombo();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.EditSortBtn = new System.Windows.Forms.Button();
            this.PreferCorner = new System.Windows.Forms.CheckBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.PosInternal = new System.Windows.Forms.ComboBox();
            this.PosExternal = new System.Windows.Forms.ComboBox();
            this.AllHolesFirst = new System.Windows.Forms.CheckBox();
            this.comboContour = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboSort = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.ScriptedLeads = new System.Windows.Forms.CheckBox();
            this.AutoBtn = new System.Windows.Forms.Button();
            this.SingleBtn = new System.Windows.Forms.Button();
            this.checkBox7 = new System.Windows.Forms.CheckBox();
            this.button1 = new System.Windows.Forms.Button();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.button14 = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.Gap = new DALVEREX.DORROTRA.UniEdit();
            this.FreeBtn = new System.Windows.Forms.Button();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox6.SuspendLayout();
            this.SuspendLayout();
            // 
            // CancelBtn
            // 
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.CancelBtn, "CancelBtn");
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.comboExternal);
            this.groupBox1.Controls.Add(this.checkBox1);
            this.groupBox1.Controls.Add(this.leadExternal);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // comboExternal
            // 
            this.comboExternal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboExternal.FormattingEnabled = true;
            resources.ApplyResources(this.comboExternal, "comboExternal");
            this.comboExternal.Name = "comboExternal";
            this.comboExternal.SelectedIndexChanged += new System.EventHandler(this.comboExternal_SelectedIndexChanged);
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Checked = true;
            this.checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // leadExternal
            // 
            resources.ApplyResources(this.leadExternal, "leadExternal");
            this.leadExternal.Name = "leadExternal";
            this.leadExternal.OnLeadClick += new Cam2d2.OnClickHandler(this.leadExternal_OnLeadClick);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.checkBox4);
            this.groupBox4.Controls.Add(this.leadCorner);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // checkBox4
            // 
            resources.ApplyResources(this.checkBox4, "checkBox4");
            this.checkBox4.Checked = true;
            this.checkBox4.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox4.Name = "checkBox4";
            this.checkBox4.UseVisualStyleBackColor = true;
            this.checkBox4.CheckedChanged += new System.EventHandler(this.checkBox4_CheckedChanged);
            // 
            // leadCorner
            // 
            resources.ApplyResources(this.leadCorner, "leadCorner");
            this.leadCorner.Name = "leadCorner";
            this.leadCorner.OnLeadClick += new Cam2d2.OnClickHandler(this.leadExternal_OnLeadClick);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.comboInternal);
            this.groupBox3.Controls.Add(this.checkBox2);
            this.groupBox3.Controls.Add(this.leadInternal);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // comboInternal
            // 
            this.comboInternal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboInternal.FormattingEnabled = true;
            resources.ApplyResources(this.comboInternal, "comboInternal");
            this.comboInternal.Name = "comboInternal";
            this.comboInternal.SelectedIndexChanged += new System.EventHandler(this.comboInternal_SelectedIndexChanged);
            // 
            // checkBox2
            // 
            resources.ApplyResources(this.checkBox2, "checkBox2");
            this.checkBox2.Checked = true;
            this.checkBox2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.UseVisualStyleBackColor = true;
            this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
            // 
            // leadInternal
            // 
            resources.ApplyResources(this.leadInternal, "leadInternal");
            this.leadInternal.Name = "leadInternal";
            this.leadInternal.OnLeadClick += new Cam2d2.OnClickHandler(this.leadExternal_OnLeadClick);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.checkBox5);
            this.groupBox5.Controls.Add(this.leadAlternative);
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // checkBox5
            // 
            resources.ApplyResources(this.checkBox5, "checkBox5");
            this.checkBox5.Checked = true;
            this.checkBox5.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox5.Name = "checkBox5";
            this.checkBox5.UseVisualStyleBackColor = true;
            this.checkBox5.CheckedChanged += new System.EventHandler(this.checkBox5_CheckedChanged);
            // 
            // leadAlternative
            // 
            resources.ApplyResources(this.leadAlternative, "leadAlternative");
            this.leadAlternative.Name = "leadAlternative";
            this.leadAlternative.OnLeadClick += new Cam2d2.OnClickHandler(this.leadExternal_OnLeadClick);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.EditSortBtn);
            this.groupBox2.Controls.Add(this.PreferCorner);
            this.groupBox2.Controls.Add(this.pictureBox2);
            this.groupBox2.Controls.Add(this.pictureBox1);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.PosInternal);
            this.groupBox2.Controls.Add(this.PosExternal);
            this.groupBox2.Controls.Add(this.AllHolesFirst);
            this.groupBox2.Controls.Add(this.comboContour);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.comboSort);
            this.groupBox2.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // EditSortBtn
            // 
            resources.ApplyResources(this.EditSortBtn, "EditSortBtn");
            this.EditSortBtn.Image = global::DALVEREX.DORROTRA.StdBtnIcons.Edit;
            this.EditSortBtn.Name = "EditSortBtn";
            this.toolTip1.SetToolTip(this.EditSortBtn, resources.GetString("EditSortBtn.ToolTip"));
            this.EditSortBtn.UseVisualStyleBackColor = true;
            this.EditSortBtn.Click += new System.EventHandler(this.EditSortBtn_Click);
            // 
            // PreferCorner
            // 
            resources.ApplyResources(this.PreferCorner, "PreferCorner");
            this.PreferCorner.Name = "PreferCorner";
            this.PreferCorner.UseVisualStyleBackColor = true;
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            this.pictureBox2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox2_MouseDown);
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // PosInternal
            // 
            this.PosInternal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PosInternal.FormattingEnabled = true;
            this.PosInternal.Items.AddRange(new object[] {
            resources.GetString("PosInternal.Items"),
            resources.GetString("PosInternal.Items1"),
            resources.GetString("PosInternal.Items2"),
            resources.GetString("PosInternal.Items3"),
            resources.GetString("PosInternal.Items4"),
            resources.GetString("PosInternal.Items5"),
            resources.GetString("PosInternal.Items6"),
            resources.GetString("PosInternal.Items7"),
            resources.GetString("PosInternal.Items8"),
            resources.GetString("PosInternal.Items9")});
            resources.ApplyResources(this.PosInternal, "PosInternal");
            this.PosInternal.Name = "PosInternal";
            this.PosInternal.SelectedIndexChanged += new System.EventHandler(this.PosInternal_SelectedIndexChanged);
            // 
            // PosExternal
            // 
            this.PosExternal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PosExternal.FormattingEnabled = true;
            this.PosExternal.Items.AddRange(new object[] {
            resources.GetString("PosExternal.Items"),
            resources.GetString("PosExternal.Items1"),
            resources.GetString("PosExternal.Items2"),
            resources.GetString("PosExternal.Items3"),
            resources.GetString("PosExternal.Items4"),
            resources.GetString("PosExternal.Items5"),
            resources.GetString("PosExternal.Items6"),
            resources.GetString("PosExternal.Items7"),
            resources.GetString("PosExternal.Items8"),
            resources.GetString("PosExternal.Items9")});
            resources.ApplyResources(this.PosExternal, "PosExternal");
            this.PosExternal.Name = "PosExternal";
            this.PosExternal.SelectedIndexChanged += new System.EventHandler(this.PosExternal_SelectedIndexChanged);
            // 
            // AllHolesFirst
            // 
            resources.ApplyResources(this.AllHolesFirst, "AllHolesFirst");
            this.AllHolesFirst.Name = "AllHolesFirst";
            this.AllHolesFirst.UseVisualStyleBackColor = true;
            // 
            // comboContour
            // 
            this.comboContour.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboContour.FormattingEnabled = true;
            this.comboContour.Items.AddRange(new object[] {
            resources.GetString("comboContour.Items"),
            resources.GetString("comboContour.Items1"),
            resources.GetString("comboContour.Items2"),
            resources.GetString("comboContour.Items3")});
            resources.ApplyResources(this.comboContour, "comboContour");
            this.comboContour.Name = "comboContour";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboSort
            // 
            this.comboSort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboSort.FormattingEnabled = true;
            this.comboSort.Items.AddRange(new object[] {
            resources.GetString("comboSort.Items"),
            resources.GetString("comboSort.Items1"),
            resources.GetString("comboSort.Items2"),
            resources.GetString("comboSort.Items3"),
            resources.GetString("comboSort.Items4"),
            resources.GetString("comboSort.Items5")});
            resources.ApplyResources(this.comboSort, "comboSort");
            this.comboSort.Name = "comboSort";
            this.comboSort.SelectedIndexChanged += new System.EventHandler(this.comboSort_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ScriptedLeads
            // 
            resources.ApplyResources(this.ScriptedLeads, "ScriptedLeads");
            this.ScriptedLeads.Name = "ScriptedLeads";
            this.ScriptedLeads.UseVisualStyleBackColor = true;
            this.ScriptedLeads.CheckedChanged += new System.EventHandler(this.ScriptedLeads_CheckedChanged);
            // 
            // AutoBtn
            // 
            this.AutoBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.AutoBtn, "AutoBtn");
            this.AutoBtn.Name = "AutoBtn";
            this.AutoBtn.UseVisualStyleBackColor = true;
            this.AutoBtn.Click += new System.EventHandler(this.OkBtn_Click);
            // 
            // SingleBtn
            // 
            this.SingleBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.SingleBtn, "SingleBtn");
            this.SingleBtn.Name = "SingleBtn";
            this.SingleBtn.UseVisualStyleBackColor = true;
            this.SingleBtn.Click += new System.EventHandler(this.SingleBtn_Click);
            // 
            // checkBox7
            // 
            resources.ApplyResources(this.checkBox7, "checkBox7");
            this.checkBox7.Name = "checkBox7";
            this.checkBox7.UseVisualStyleBackColor = true;
            this.checkBox7.CheckedChanged += new System.EventHandler(this.checkBox7_CheckedChanged);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click_1);
            // 
            // checkBox3
            // 
            resources.ApplyResources(this.checkBox3, "checkBox3");
            this.checkBox3.Checked = true;
            this.checkBox3.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.UseVisualStyleBackColor = true;
            // 
            // toolTip1
            // 
            this.toolTip1.Popup += new System.Windows.Forms.PopupEventHandler(this.toolTip1_Popup);
            // 
            // button14
            // 
            resources.ApplyResources(this.button14, "button14");
            this.button14.Image = global::DALVEREX.DORROTRA.StdBtnIcons.Edit;
            this.button14.Name = "button14";
            this.toolTip1.SetToolTip(this.button14, resources.GetString("button14.ToolTip"));
            this.button14.UseVisualStyleBackColor = true;
            this.button14.Click += new System.EventHandler(this.button14_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.ForeColor = System.Drawing.SystemColors.GrayText;
            this.label4.Name = "label4";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            this.imageList1.Images.SetKeyName(1, "");
            this.imageList1.Images.SetKeyName(2, "");
            this.imageList1.Images.SetKeyName(3, "");
            this.imageList1.Images.SetKeyName(4, "");
            this.imageList1.Images.SetKeyName(5, "");
            this.imageList1.Images.SetKeyName(6, "");
            this.imageList1.Images.SetKeyName(7, "");
            this.imageList1.Images.SetKeyName(8, "");
            this.imageList1.Images.SetKeyName(9, "");
            // 
            // Gap
            // 
            this.Gap.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
            this.Gap.DecimalPlaces = 2;
            this.Gap.DefaultColor = System.Drawing.Color.Blue;
            this.Gap.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
            this.Gap.EditValue = 0;
            resources.ApplyResources(this.Gap, "Gap");
            this.Gap.Name = "Gap";
            this.Gap.TextBackColor = System.Drawing.SystemColors.Window;
            this.Gap.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.Gap.USDecimalPlaces = 3;
            this.Gap.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
            this.Gap.Validated += new System.EventHandler(this.Gap_Validated);
            // 
            // FreeBtn
            // 
            resources.ApplyResources(this.FreeBtn, "FreeBtn");
            this.FreeBtn.Name = "FreeBtn";
            this.FreeBtn.UseVisualStyleBackColor = true;
            this.FreeBtn.Click += new System.EventHandler(this.FreeBtn_Click);
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.button14);
            this.groupBox6.Controls.Add(this.ScriptedLeads);
            this.groupBox6.Controls.Add(this.radioButton3);
            this.groupBox6.Controls.Add(this.radioButton2);
            this.groupBox6.Controls.Add(this.radioButton1);
            this.groupBox6.Controls.Add(this.Gap);
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
            // 
            // radioButton3
            // 
            resources.ApplyResources(this.radioButton3, "radioButton3");
            this.radioButton3.Checked = true;
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.TabStop = true;
            this.radioButton3.UseVisualStyleBackColor = true;
            this.radioButton3.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton2
            // 
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton1
            // 
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // ContourCutForm
            // 
            this.AcceptButton = this.AutoBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelBtn;
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.FreeBtn);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.checkBox3);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.checkBox7);
            this.Controls.Add(this.SingleBtn);
            this.Controls.Add(this.AutoBtn);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.CancelBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ContourCutForm";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ContourCutForm_FormClosing);
            this.Load += new System.EventHandler(this.AutoForm_Load);
            this.Shown += new System.EventHandler(this.ContourCutForm_Shown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
