/*
 * Event handlers for the head and machine-setup tab of the machine form: they save layout
 * templates, import, copy, edit, preview and export head definitions, and rebuild the visible tabs
 * and postprocessor list. Head definitions live on disk under CoreAPI.PathShared: five-axis heads
 * in Heads\<name>, static three-axis heads in Static3axhead3d\<name>, and the default static head
 * (index 0) in Livemech\z.json. Has5X decides which folder and which of the two combo boxes
 * (Head2Type or Head2TypeStatic) every handler uses. Most handlers end in RefreshHead, directly or
 * through a SelectedIndexChanged event, which copies the selection into mac, loads CurHead and
 * sets the RTCP panels and head image.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Geometry;
using DALVEREX.DORROTRA;
using WMPLib;
using Ionic.Zip;
using Microsoft.SqlServer.Server;

namespace Cam2d2
{
    public partial class MachineForm2 : Form, DALVEREX.DORROTRA.IHelpIDOverride
    {
        private void button10_Click(object sender, EventArgs e)
        {
            // The suggested name is the machine's name unless a template other than the first
            // entry is selected, in which case that template's name is offered so it can be
            // overwritten.
            string initName = mac.Name;
            if (MachineLayoutTemplate.SelectedIndex > 0) initName = MachineLayoutTemplate.Text;
            if (InputStringForm.Show(LTF.Name, LTF.SaveTemplate, ref initName))
            {
                // nre keeps the current selection when the file already exists; only a new name
                // gets a new list entry, whose index is then selected after saving.
                int nre = MachineLayoutTemplate.SelectedIndex;
                string filn = CoreAPI.PathShared + "MachineTemplates\\" + initName + ".machinecoord";
                if (System.IO.File.Exists(filn))
                {
                    // Answering No aborts before anything is written or added to the list.
                    if (MessageBox.Show(initName + Strings.Separator + LTF.alreadyExistsOverwrite, "", MessageBoxButtons.YesNo) == DialogResult.No) return;
                }
                else
                {
                    nre = MachineLayoutTemplate.Items.Add(initName);
                }

                CoreAPI.SaveCurrentDrawing(filn);
                MachineLayoutTemplate.SelectedIndex = nre;
            }
        }
        private void button11_Click(object sender, EventArgs e)
        {
            // The kinematics form edits mac directly, so its values are copied back into the
            // controls afterwards so the tab matches the machine.
            Temp5xkinematicsform.ShowForm(mac);
            HeadParkingPosition.Value = mac.HeadPrimaryParkingAngle;
            HeadSecondaryTilt.Value = mac.HeadMaxTilt;
            HeadMinTilt.Value = mac.HeadMinTilt;
            
            TACOn.Checked=mac.DefaultTAC;
            TACOff.Checked = !mac.DefaultTAC;

            HeadDefaultTool.Value = mac.HeadDefaultTool;
        }

        private void Head2ImportBtn_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = Strings.ZipFilenames;
                ofd.Multiselect = false;
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // Only zip archives are accepted; anything else shows a message and nothing is
                    // created.
                    if (!ZipFile.IsZipFile(ofd.FileName))
                    {
                        MessageBox.Show(LTF.NotPossible + Strings.Should + Strings.ContainHeadDefinition);
                        return;
                    }
                    // The head's folder name comes from the archive's file name, e.g. importing
                    // C:\x\MyHead.zip creates Heads\MyHead or Static3axhead3d\MyHead.
                    string filname = System.IO.Path.GetFileNameWithoutExtension(ofd.FileName);

                    string fold = CoreAPI.PathShared + "Heads\\" + filname;
                    if (!Has5X.Checked)
                        fold = CoreAPI.PathShared + "Static3axhead3d\\" + filname;
                    if (System.IO.Directory.Exists(fold))
                    {
                        if (MessageBox.Show(filname + Strings.Separator + LTF.alreadyExistsOverwrite, "", MessageBoxButtons.YesNo) == DialogResult.No) return;
                    }
                    else System.IO.Directory.CreateDirectory(fold);
                    using (ZipFile zip = new ZipFile(ofd.FileName))
                    {
                        foreach (ZipEntry ze in zip)
                        {
                            if (ze.IsDirectory) continue;
                            // Entries are flattened: GetFileName drops any folder path inside the
                            // archive, and FileMode.Create overwrites files already in the target
                            // folder.
                            using (System.IO.FileStream fs = new System.IO.FileStream(System.IO.Path.Combine(fold, System.IO.Path.GetFileName(ze.FileName)), System.IO.FileMode.Create))
                            {
                                ze.Extract(fs);
                            }
                        }

                    }

                    if (Has5X.Checked)
                    {
                        // The name is added only if missing; setting SelectedIndex raises
                        // SelectedIndexChanged when the index changes, which runs RefreshHead for
                        // the imported head.
                        int nre = Head2Type.Items.IndexOf(filname);
                        if (nre < 0) nre = Head2Type.Items.Add(filname);
                        Head2Type.SelectedIndex = nre;
                    }
                    else
                    {
                        int nre = Head2TypeStatic.Items.IndexOf(filname);
                        if (nre < 0) nre = Head2TypeStatic.Items.Add(filname);
                        Head2TypeStatic.SelectedIndex = nre;
                    }

                }

            }

        }

        private void Head2CopyBtn_Click(object sender, EventArgs e)
        {
            try
            {
                string ns = "";
                if (!InputStringForm.Show(DALVEREX.DORROTRA.LTF.Name, DALVEREX.DORROTRA.LTF.Copy, ref ns)) return;
                ns = ns.Trim();
                // A blank or whitespace-only name cancels silently.
                if (ns == "") return;
                string fold = CoreAPI.PathShared + "Heads\\" + ns;
                if (!Has5X.Checked)
                    fold = CoreAPI.PathShared + "Static3axhead3d\\" + ns;
                // Names with invalid file-name characters show NotAllowed and existing folders
                // show NameAlreadyExists; either way nothing is created.
                if (string.IsNullOrEmpty(fold) || ns.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0 || System.IO.Directory.Exists(fold))
                {
                    if (System.IO.Directory.Exists(fold))
                    {
                        MessageBox.Show(LTF.NameAlreadyExists);
                    }
                    else
                    {
                        MessageBox.Show(LTF.NotAllowed);
                    }
                    return;
                }
                System.IO.Directory.CreateDirectory(fold);
                string sourcefold = CoreAPI.PathShared + "Heads\\" + Head2Type.Text;
                if(!Has5X.Checked)
                {
                    // The default static head (index 0) is read from Livemech\z.json. That path is
                    // a file, so it is copied as the new head's definition.
                    sourcefold = CoreAPI.PathShared + "Livemech\\z.json";
                    if(Head2TypeStatic.SelectedIndex>0)
                        sourcefold = CoreAPI.PathShared + "Static3axhead3d\\" + Head2TypeStatic.Text;
                }
                // A file source (the default z.json) becomes definition.json in the new folder; a
                // folder source has each of its files copied under the same name.
                if (System.IO.File.Exists(sourcefold))
                    System.IO.File.Copy(sourcefold, System.IO.Path.Combine(fold, "definition.json"));
                else
                foreach (var file in System.IO.Directory.EnumerateFiles(sourcefold))
                {
                    string dest = System.IO.Path.Combine(fold, System.IO.Path.GetFileName(file));
                    System.IO.File.Copy(file, dest);
                }

                if (Has5X.Checked)
                {
                    // The copy is selected in whichever list matches Has5X, which reloads it
                    // through the selection-changed handler.
                    int nre = Head2Type.Items.IndexOf(ns);
                    if (nre < 0) nre = Head2Type.Items.Add(ns);
                    Head2Type.SelectedIndex = nre;
                }
                else
                {
                    int nre = Head2TypeStatic.Items.IndexOf(ns);
                    if (nre < 0) nre = Head2TypeStatic.Items.Add(ns);
                    Head2TypeStatic.SelectedIndex = nre;
                }
            }
            catch { MessageBox.Show(Strings.ErrorMessage); }
        }

        private void Head2EditBtn_Click(object sender, EventArgs e)
        {
            // Picks the same definition file as the preview: five-axis heads and non-default
            // static heads use <folder>\definition.json, the default static head uses
            // Livemech\z.json.
            string fileg = CoreAPI.PathShared + "Heads\\" + Head2Type.Text + "\\definition.json";
            if(!Has5X.Checked)
            {
                if(Head2TypeStatic.SelectedIndex==0)
                    fileg = CoreAPI.PathShared + "Livemech\\z.json";
                else
                    fileg = CoreAPI.PathShared + "Static3axhead3d\\" + Head2TypeStatic.Text + "\\definition.json";

            }


            // The second argument is the inverse of the angle-interpolation check box; RefreshHead
            // then reloads the edited definition into CurHead and the panels.
            EditSim3dForm.Apply(fileg, !Head2AngleInterpolation.Checked);
            RefreshHead();
        }


        private void Head2PreviewBtn_Click(object sender, EventArgs e)
        {
            string fileg = CoreAPI.PathShared + "Heads\\" + Head2Type.Text + "\\definition.json";
            if (!Has5X.Checked)
            {
                if (Head2TypeStatic.SelectedIndex == 0)
                    fileg = CoreAPI.PathShared + "Livemech\\z.json";
                else
                    fileg = CoreAPI.PathShared + "Static3axhead3d\\" + Head2TypeStatic.Text + "\\definition.json";

            }

            // Without a definition file the preview is skipped and the rotation stays unchanged.
            if (!System.IO.File.Exists(fileg)) return;
            HeadDefinition head = new HeadDefinition();
            head.Load(fileg);
            // The current rotation is stored in mac before previewing; the preview form can change
            // it through nnext, which is written back to Head2Rotation.
            mac.HeadPos = Head2Rotation.SelectedIndex;
            int nnext = Head2Rotation.SelectedIndex;
            // The last argument is true only for a non-default static three-axis head.
            HeadPreviewForm.Apply(head, mac, ref nnext, !Has5X.Checked && Head2TypeStatic.SelectedIndex > 0);
            Head2Rotation.SelectedIndex = nnext;
            SetImage();

        }

        private void Head2Image_MouseDown(object sender, MouseEventArgs e)
        {
            // Clicking the image steps to the next head and wraps, e.g. with 3 items index 2 goes
            // to 0; the index change then runs RefreshHead.
            if (Has5X.Checked)
                Head2Type.SelectedIndex = (Head2Type.SelectedIndex + 1) % Head2Type.Items.Count;
            else
                Head2TypeStatic.SelectedIndex = (Head2TypeStatic.SelectedIndex + 1) % Head2TypeStatic.Items.Count;
        }

        private void Head2Type_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshHead();
        }
        private void RefreshHead()
        {
            // Edit button and panel24 are available only for five-axis heads.
            panel24.Enabled = Has5X.Checked;
            Head2EditBtn.Visible = Has5X.Checked;
            mac.HeadDefinition = Head2Type.Text;
            // Index 0 of the static list is stored as an empty name, so the default static head is
            // saved as "".
            if (Head2TypeStatic.SelectedIndex > 0)
                mac._staticheadDefinitionName = Head2TypeStatic.Text;
            else
                mac._staticheadDefinitionName = "";
            // The image choice mirrors SetImage(): static heads other than the first are looked up
            // under the Strings.ByStatic3axis prefix.
            if(Has5X.Checked) SetImage();
            else if(Head2TypeStatic.SelectedIndex==0)  SetImage(Head2TypeStatic.Text);
            else SetImage(Strings.ByStatic3axis + Head2TypeStatic.Text);
            Head2Type.Visible = Has5X.Checked;
            Head2TypeStatic.Visible = !Has5X.Checked;

            // CurHead is replaced on every refresh, so the export in button13_Click always works
            // on the head last loaded here.
            CurHead = new HeadDefinition();
            if(Has5X.Checked)
            { 
                CurHead.Load(CoreAPI.PathShared + "Heads\\" + Head2Type.Text + "\\definition.json");
            }
            else
            {
                CurHead.Load(CoreAPI.PathShared + "Static3axhead3d\\" + Head2TypeStatic.Text + "\\definition.json");
             }
            HeadDefinition head = CurHead;
            // RTCPMethod 2 shows panel23, 1 shows panel22 moved onto panel23's place so both use
            // the same spot, and any other value disables the RTCP area.
            if (head.RTCPMethod == 2)
            {
                panel21.Enabled = true;
                panel23.Visible = true;
                panel22.Visible = false;
            }
            else if (head.RTCPMethod == 1)
            {
                panel21.Enabled = true;
                panel22.Location = panel23.Location;
                panel23.Visible = false;
                panel22.Visible = true;
            }
            else
            {
                panel21.Enabled = false;
                panel22.Visible = false ;
                panel23.Visible = false ;
            }
            // The RTCP sub-panels follow Head2UseRTCP after they are shown, so a switch of head
            // type keeps the check box's effect.
            panel22.Enabled = Head2UseRTCP.Checked;
            panel23.Enabled = Head2UseRTCP.Checked;

            // RTCP settings stay disabled for static heads whatever the head's method is.
            if(panel21.Enabled && !Has5X.Checked) panel21.Enabled = false;

        }
        void SetImage()
        {
            if (Has5X.Checked)
                SetImage(Head2Type.Text);
            else
            {
                if (Head2TypeStatic.SelectedIndex == 0) SetImage(Head2TypeStatic.Text);
                else SetImage(Strings.ByStatic3axis + Head2TypeStatic.Text);
            }
        }
        void SetImage(string foldername)
        {
            // Every image is looked up under Heads\, so static heads are found through the folder
            // name built by the caller; a missing image clears the picture.
            string fil = CoreAPI.PathShared + "Heads\\" + foldername + "\\image.png";
            if (System.IO.File.Exists(fil))
            {
                // The bytes are read into memory and copied into a new Bitmap because
                // Image.FromStream needs its stream kept open; the copy outlives the disposed
                // stream and leaves the file unlocked.
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(fil)))
                using (Image image = Image.FromStream(stream))
                    Head2Image.Image = new Bitmap(image);

            }
            else
            {
                Head2Image.Image = null;
            }
        }
        private void Head2Rotation_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void Head2UseRTCP_CheckedChanged(object sender, EventArgs e)
        {
            panel22.Enabled = Head2UseRTCP.Checked;
            panel23.Enabled = Head2UseRTCP.Checked;
        }

        private void button12_Click(object sender, EventArgs e)
        {
            RefreshHead();
        }

        private void UseToolpathOptimizer_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void Has5X_CheckedChanged(object sender, EventArgs e)
        {
            RefreshHead();

        }

        private void button13_Click(object sender, EventArgs e)
        {
            HeadDefinition head = CurHead;
            using (SaveFileDialog sf = new SaveFileDialog())
            {
                // The export folder is found from head.Name, so the definition's name must match
                // its folder under Heads or Static3axhead3d.
                sf.FileName = head.Name;
                sf.Filter = Strings.ZipFilename;
                sf.OverwritePrompt = true;
                if(sf.ShowDialog() == DialogResult.OK)
                {
                    string fold = CoreAPI.PathShared + "Heads\\" + head.Name;
                    if(!Has5X.Checked && Head2TypeStatic.SelectedIndex>0)
                    {
                        fold = CoreAPI.PathShared + "Static3axhead3d\\" + head.Name;
                    }
                    using (ZipFile zip = new ZipFile())
                    {
                        // Files are added with an empty directory path, so they sit at the archive
                        // root, which is the flat layout Head2ImportBtn_Click extracts.
                        zip.AddFiles(System.IO.Directory.GetFiles(fold, Strings.alldot), "");
                        zip.Save(sf.FileName);
                    }

                }
            }
            
        }

        private void DangerZoneUse_CheckedChanged(object sender, EventArgs e)
        {
            // The jet length value and its label are enabled together with the danger-zone option.
            DangerJetLength.Enabled = label131.Enabled = DangerZoneUse.Checked;
        }

        private void UseDorrotra2_CheckedChanged(object sender, EventArgs e)
        {
            // The postprocessor list is rebuilt from the Postprocessors folder, filtered by
            // Strings.dot3ppi or Strings.dotref depending on UseDorrotra2.
            Postprocessor.Items.Clear();
            string typ = Strings.dot3ppi;
            // The name to reselect comes from the machine setting matching the chosen mode:
            // _ppnameppi without UseDorrotra2, _ppnameipf with it.
            string first = mac._ppnameppi;
            ZPiercingCNC.Enabled = UseDorrotra2.Checked;
            ZPiercingSensor.Enabled = UseDorrotra2.Checked;
            if (UseDorrotra2.Checked)
            {
                 typ = Strings.dotref;
                 first = mac._ppnameipf;
            }
            foreach(var fil in  System.IO.Directory.GetFiles(CoreAPI.PathShared+"Postprocessors\\", typ))
            {
                Postprocessor.Items.Add(System.IO.Path.GetFileNameWithoutExtension(fil));
            }
            // If the stored name is not in the list, the first postprocessor is selected; with an
            // empty list the index stays -1.
            Postprocessor.SelectedIndex = Postprocessor.Items.IndexOf(first);
            if (Postprocessor.SelectedIndex < 0 && Postprocessor.Items.Count > 0) Postprocessor.SelectedIndex = 0;
            SetTabs(UseDorrotra2.Checked);
        }

        private void SetTabs(bool useDorrotra2)
        {
            // pages is rebuilt in step with comboBox2, so a combo index maps to the same index in
            // pages.
            pages = new List<TabPage>();
            // The previous combo index is kept by position, so after filtering it can point to a
            // different page; out-of-range values fall back to 0.
            int nn = comboBox2.SelectedIndex;
            comboBox2.Items.Clear();
            for (int i = 0; i < allpages.Count; i++)
            {
                // tabPage10 is never listed. tabPage14 and tabPage15 show only with UseDorrotra2,
                // tabPage12 and tabPage16 only without it, and tabPage15 and tabPage16 also
                // require AWJ.
                if (allpages[i] == tabPage10) continue;
                if (!useDorrotra2 && allpages[i] == tabPage14) continue;
                if (useDorrotra2 && allpages[i] == tabPage12) continue;
                // e.g. with UseDorrotra2 on and AWJ off, tabPage10, 12, 15 and 16 are skipped and
                // tabPage14 is listed.
                if (!AWJ.Checked && allpages[i] == tabPage15) continue;
                if (!AWJ.Checked && allpages[i] == tabPage16) continue;
                if (!useDorrotra2 && allpages[i] == tabPage15) continue;
                if (useDorrotra2 && allpages[i] == tabPage16) continue;
                pages.Add(allpages[i]);
                comboBox2.Items.Add(allpages[i].Text);
            }
            // The control's pages are cleared here and SelectTab is left to show the selected one.
            tabControl1.TabPages.Clear();
            if (nn >= comboBox2.Items.Count) nn = 0;
            comboBox2.SelectedIndex = nn;
            SelectTab();
        }

        
        private void ZPiercingSensor_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void EnableCentripital_CheckedChanged(object sender, EventArgs e)
        {
            // The centripetal value can be edited only while its option is checked.
            Centripital.Enabled = EnableCentripital.Checked;
        }

        private void Head2TypeStatic_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshHead();
        }

        private void toolTip1_Popup(object sender, PopupEventArgs e)
        {
            // The handler is detached while the text is replaced so any popup raised by SetToolTip
            // does not re-enter it; the stored tooltip text is passed through Translator before
            // display.
            toolTip1.Popup -= toolTip1_Popup;
            toolTip1.SetToolTip(e.AssociatedControl, Translator.GetString(toolTip1.GetToolTip(e.AssociatedControl)));
            toolTip1.Popup += toolTip1_Popup;

        }

        private void button14_Click(object sender, EventArgs e)
        {
            double res=0;
            // The calculated value is applied only when the calculator form returns true.
            if (CentripitalCalcForm.Apply(out res))
            {
                Centripital.Value = res;
            }
        }

        private void ParkNonUsedTools_CheckedChanged(object sender, EventArgs e)
        {
            SetParkingToolsLogic();
        }

        void SetParkingToolsLogic()
        {
            // Parking unused tools forces coordination to the used tool and locks all three
            // options so they cannot be changed.
            if (this.ParkNonUsedTools.Checked)
            {
                ClosestToolSpacing.Checked = false;
                CoordinateToUsed.Checked = true;
                CoordinateToFirst.Checked = false;
                ClosestToolSpacing.Enabled = false;
                CoordinateToFirst.Enabled = false;
                CoordinateToUsed.Enabled = false;
                return;
            }
            // Unchecking only re-enables the options; their checked states stay as the parking
            // branch left them.
            ClosestToolSpacing.Enabled = true;
            CoordinateToFirst.Enabled = true;
            CoordinateToUsed.Enabled = true;

        }

        private void ShortestLine_Validated(object sender, EventArgs e)
        {
            // The minimum line length is 5 units of the last displayed decimal, e.g.
            // DecimalesMovement = 3 gives 5 × 10^-3 = 0.005.
            double tolerance = 5 * Math.Pow(10, -(double)DecimalesMovement.Value);
            // A shorter value, e.g. 0.002 with 3 decimals, triggers the message and is raised to
            // 0.005.
            if(ShortestLine.Value < tolerance)
            {
                MessageBox.Show(Strings.Tolerance+DecimalesMovement.Value.ToString()+ Strings.resolutionIs+tolerance.ToString()) ;
                ShortestLine.Value = tolerance;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on an explicit Dispose call, not from
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
