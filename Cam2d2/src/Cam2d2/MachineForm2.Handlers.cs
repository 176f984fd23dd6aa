/*
 * Event handlers for a machine-settings dialog. They keep dependent controls' enabled state,
 * visibility and preview pictures in step with the combo boxes and check boxes, and write some
 * selections straight into the `mac` object. Many check-box handlers only forward to UpdateLogic,
 * so the rules that span several controls live there. Other handlers create files under
 * CoreAPI.PathShared: a new postprocessor file with a version and checksum header, or a copy of
 * the machine's .IMD file when saving under a new name. Referenced Lisp scripts open through
 * EditScript, and abrasive qualities are added to or removed from both mac.Qualities and
 * mac.AWJAvailableQualities before UpdateQualities redraws them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.Xml.Schema;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.Properties;

namespace Cam2d2
{
	public partial class MachineForm2: Form,DALVEREX.DORROTRA.IHelpIDOverride
	
	{
		/// <summary>
		/// Picks the axis preview from two glyph families. The A set is used when comboBox1's index
		/// is below 2, which includes -1 for no selection, and the B set otherwise. Indexes 0–7 map
		/// to the matching glyph and any other index falls back to glyph 0; for example, comboBox1
		/// at 2 and AxisDirection at 5 shows B5.
		/// </summary>
		private void AxisDirection_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (comboBox1.SelectedIndex < 2)
			{
				switch (AxisDirection.SelectedIndex)
				{
					case 0: pictureBox2.Image = Glyphs.A0;
						break;
					case 1: pictureBox2.Image = Glyphs.A1;
						break;
					case 2: pictureBox2.Image = Glyphs.A2;
						break;
					case 3: pictureBox2.Image = Glyphs.A3;
						break;
					case 4: pictureBox2.Image = Glyphs.A4;
						break;
					case 5: pictureBox2.Image = Glyphs.A5;
						break;
					case 6: pictureBox2.Image = Glyphs.A6;
						break;
					case 7: pictureBox2.Image = Glyphs.A7;
						break;
					default: pictureBox2.Image = Glyphs.A0;
						break;
				}
			}
			else
			{
				switch (AxisDirection.SelectedIndex)
				{
					case 0: pictureBox2.Image = Glyphs.B0;
						break;
					case 1: pictureBox2.Image = Glyphs.B1;
						break;
					case 2: pictureBox2.Image = Glyphs.B2;
						break;
					case 3: pictureBox2.Image = Glyphs.B3;
						break;
					case 4: pictureBox2.Image = Glyphs.B4;
						break;
					case 5: pictureBox2.Image = Glyphs.B5;
						break;
					case 6: pictureBox2.Image = Glyphs.B6;
						break;
					case 7: pictureBox2.Image = Glyphs.B7;
						break;
					default: pictureBox2.Image = Glyphs.B0;
						break;
				}
			}
		}

		private void UseDORROTRAToolComp_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Like the other handlers below that contain only this call, it re-runs UpdateLogic so
			// every control depending on this setting is re-evaluated.
			UpdateLogic();
		}

		private void G90Absolute_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		private void G91Incremental_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		private void button4_Click(object sender, EventArgs e)
		{
			var name=@"";
			// Returns without creating anything when the name dialog is not confirmed.
			if (!DALVEREX.DORROTRA.InputStringForm.Show(DALVEREX.DORROTRA.LTF.Name,DALVEREX.DORROTRA.LTF.Postprocessor,ref name,true))
				return;

			// The extension depends on UseDorrotra2, so the same name can exist once as .ipp and
			// once as .ini.
			var ext=UseDorrotra2.Checked?@".ipp":@".ini";
			var fileNewPostprocessor=DALVEREX.DORROTRA.CoreAPI.PathShared+"postprocessors\\"+ name+ext;
			fileNewPostprocessor=fileNewPostprocessor.Trim();
			// An existing postprocessor is never overwritten; the user is told and no file is
			// written.
			if (File.Exists(fileNewPostprocessor))
			{
				MessageBox.Show(DALVEREX.DORROTRA.LTF.AlreadyExists);
				return;
			}
			// The new file holds exactly two lines: a version line and a checksum computed from
			// the file name without its extension.
			var d="version=2.0"+"\r\n"+"checksum="+PostprocessorChecksum(Path.GetFileNameWithoutExtension(fileNewPostprocessor))+"\r\n";
			File.WriteAllText(fileNewPostprocessor,d);

			// Items.Add returns the new entry's index, so the created postprocessor becomes the
			// selected one at once.
			Postprocessor.SelectedIndex=Postprocessor.Items.Add(Path.GetFileNameWithoutExtension(fileNewPostprocessor));
		}

		/// <summary>
		/// Checksum is 3 × (114 + sum of the character codes of the upper-cased name). For example,
		/// "ab" becomes "AB", giving (114 + 65 + 66) × 3 = 735. An empty name gives 342, and names
		/// differing only in case give the same value.
		/// </summary>
		private int PostprocessorChecksum(string name)
		{
			name=name.ToUpper();
			int cs=114;
			foreach(char c in name)
			{
				cs+=c;
			}
			return cs*3;
		}

		private void CNCMovableToolDistance_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		private void ZAxisMeasure_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		private void ZAxisSensor_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		private void PumpPressureCNC1_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		private void ZAxisVariableLiftHeight_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		private void MovableZ3_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		private void PumpPressureCNC0_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		private void PumpPressureCNC2_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		private void Water_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		/// <summary>
		/// Rebuilds the head controls for the current HeadType index: the tilt list, the direction
		/// angles, the pictures and which limit fields are editable.
		/// </summary>
		private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The tilt list is emptied first so that each head case below only adds its own
			// options.
			HeadTilt.Items.Clear();

			// The secondary-preference and parking controls apply only to head types 1 and 2;
			// panel4 applies to types 2 and 4.
			HeadSecondaryPrefer.Enabled=label94.Enabled=HeadParkingPosition.Enabled=(HeadType.SelectedIndex==1||HeadType.SelectedIndex==2);
			panel4.Enabled=HeadType.SelectedIndex==2||HeadType.SelectedIndex==4;
			if (HeadType.SelectedIndex==2)
			{
				panel8.Visible=false;
				panel7.Visible=true;
			}
			else if (HeadType.SelectedIndex==4)
			{
				// panel8 takes panel7's place because only one of the two panels is shown at a
				// time.
				panel8.Location=panel7.Location;
				panel8.Visible=true;
				panel7.Visible=false;
			}
			else
			{
				panel8.Visible=false;
				panel7.Visible=false;
			}
			// Minimum tilt and forbidden tilt start disabled; only cases 1 and 2 enable them
			// again.
			HeadMinTilt.Enabled=label104.Enabled=false;
			MaxForbiddenTilt.Enabled=label106.Enabled=false;

			switch(HeadType.SelectedIndex)
			{
				case 0:
				{
					panel32.Enabled=false;
					pictureBox4.Visible=false;
					HeadDir.Visible=false;
					pictureBox3.Image=Glyphs.NONE;
					HeadTilt.Items.Add(LTF.Fixed);
				}
				break;
				// In cases 1 and 2 the primary min/max fields follow the limit check box. In cases
				// 3–5 that box is disabled and min/max are always editable.
				case 1:
				{
					pictureBox3.Image=Glyphs.VH;
					panel32.Enabled=true;
					pictureBox4.Visible=true;
					HeadDir.Visible=true;
					label88.Enabled=false;
					HeadTilt.Enabled=false;
					HeadPrimaryLimit.Enabled=true;
					HeadPrimaryMin.MinValueEnabled=false;
					HeadPrimaryMin.MaxValueEnabled=false;
					HeadPrimaryMax.MinValueEnabled=false;
					HeadPrimaryMax.MaxValueEnabled=false;
					label84.Enabled=HeadPrimaryMin.Enabled=HeadPrimaryLimit.Checked;
					label85.Enabled=HeadPrimaryMax.Enabled=HeadPrimaryLimit.Checked;
					HeadDir.Items.Clear();
					HeadDir.Items.Add(0);
					HeadDir.Items.Add(90);
					HeadDir.SelectedIndex=0;
					HeadTilt.Items.Add(LTF.Fixed);
					HeadMinTilt.Enabled=label104.Enabled=true;
					// Forbidden tilt stays disabled when the secondary preference is index 2, the
					// same rule HeadSecondaryPrefer_SelectedIndexChanged applies.
					MaxForbiddenTilt.Enabled=label106.Enabled=HeadSecondaryPrefer.SelectedIndex!=2;
				}
				break;
				case 2:
				{
					pictureBox3.Image=Glyphs.VT;
					panel32.Enabled=true;
					pictureBox4.Visible=true;
					HeadDir.Visible=true;
					label88.Enabled=true;
					HeadTilt.Enabled=true;
					HeadPrimaryLimit.Enabled=true;
					HeadPrimaryMin.MinValueEnabled=false;
					HeadPrimaryMin.MaxValueEnabled=false;
					HeadPrimaryMax.MinValueEnabled=false;
					HeadPrimaryMax.MaxValueEnabled=false;
					label84.Enabled=HeadPrimaryMin.Enabled=HeadPrimaryLimit.Checked;
					label85.Enabled=HeadPrimaryMax.Enabled=HeadPrimaryLimit.Checked;
					HeadDir.Items.Clear();
					HeadDir.Items.Add(0);
					HeadDir.Items.Add(90);
					HeadDir.Items.Add(180);
					HeadDir.Items.Add(270);
					HeadDir.SelectedIndex=0;
					HeadTilt.Items.Add(LTF.Counterclockwise);
					HeadTilt.Items.Add(LTF.Clockwise);
					HeadTilt.Items.Add(LTF.CircularCounterclockwise);
					HeadTilt.Items.Add(LTF.CircularClockwise);
					HeadTilt.Items.Add(LTF.Mirror);
					HeadMinTilt.Enabled=label104.Enabled=true;
					MaxForbiddenTilt.Enabled=label106.Enabled=HeadSecondaryPrefer.SelectedIndex!=2;
				}
				break;
				case 3:
				{
					pictureBox3.Image=Glyphs.TH;
					panel32.Enabled=true;
					pictureBox4.Visible=true;
					HeadDir.Visible=true;
					label88.Enabled=true;
					HeadTilt.Enabled=true;
					HeadPrimaryLimit.Enabled=false;
					label84.Enabled=HeadPrimaryMin.Enabled=true;
					label85.Enabled=HeadPrimaryMax.Enabled=true;
					HeadDir.Items.Clear();
					HeadDir.Items.Add(0);
					HeadDir.Items.Add(90);
					HeadDir.Items.Add(180);
					HeadDir.Items.Add(270);
					HeadDir.SelectedIndex=0;
					HeadTilt.Items.Add(LTF.Half);
					HeadTilt.Items.Add(LTF.Full);
				}
				break;
				case 4:
				{
					pictureBox3.Image=Glyphs.I_HEAD;
					panel32.Enabled=true;
					pictureBox4.Visible=true;
					HeadDir.Visible=true;
					label88.Enabled=true;
					HeadTilt.Enabled=true;
					HeadPrimaryLimit.Enabled=false;
					label84.Enabled=HeadPrimaryMin.Enabled=true;
					label85.Enabled=HeadPrimaryMax.Enabled=true;
					HeadDir.Items.Clear();
					HeadDir.Items.Add(0);
					HeadDir.Items.Add(90);
					HeadDir.Items.Add(180);
					HeadDir.Items.Add(270);
					HeadDir.SelectedIndex=0;
					HeadTilt.Items.Add(LTF.Full);
				}
				break;
				case 5:
				{
					pictureBox3.Image=Glyphs.HH;
					panel32.Enabled=true;
					pictureBox4.Visible=true;
					HeadDir.Visible=true;
					label88.Enabled=false;
					HeadTilt.Enabled=false;
					HeadPrimaryLimit.Enabled=false;
					label84.Enabled=HeadPrimaryMin.Enabled=true;
					label85.Enabled=HeadPrimaryMax.Enabled=true;
					HeadDir.Items.Clear();
					HeadDir.Items.Add(0);
					HeadDir.Items.Add(90);
					HeadDir.SelectedIndex=0;
					HeadTilt.Items.Add(LTF.Fixed);
				}
				break;
			}
			// Tries to reselect the stored tilt by the text of mac.HeadTiltAngle truncated to an
			// int (45.7 gives "45"). IndexOf returns -1 when no entry has that text, and then the
			// first entry is chosen. Each of the six cases adds at least one entry.
			HeadTilt.SelectedIndex=HeadTilt.Items.IndexOf(((int)mac.HeadTiltAngle).ToString());
			if (HeadTilt.SelectedIndex<0)
			{
				HeadTilt.SelectedIndex=0;
			}
		}

		/// <summary>
		/// Shows the direction picture for the head type. Types 1 and 5 have two directions, and
		/// any index other than 0 shows the 90 picture. Types 2–4 map indexes 0, 1 and 2 to their
		/// pictures and anything else to 270. Type 0 leaves the picture unchanged.
		/// </summary>
		private void HeadDir_SelectedIndexChanged(object sender, EventArgs e)
		{
			switch(HeadType.SelectedIndex)
			{
				case 1:
				{
					if (HeadDir.SelectedIndex==0)
					{
						pictureBox4.Image=Glyphs.VH_0;
					}
					else
					{
						pictureBox4.Image=Glyphs.VH_90;
					}
				}
				break;
				case 2:
				{
					if (HeadDir.SelectedIndex==0)
					{
						pictureBox4.Image=Glyphs.VT_0;
					}
					else if (HeadDir.SelectedIndex==1)
					{
						pictureBox4.Image=Glyphs.VT_90;
					}
					else if (HeadDir.SelectedIndex==2)
					{
						pictureBox4.Image=Glyphs.VT_180;
					}
					else
					{
						pictureBox4.Image=Glyphs.VT270;
					}
				}
				break;
				case 3:
				{
					if (HeadDir.SelectedIndex==0)
					{
						pictureBox4.Image=Glyphs.TH_0;
					}
					else if (HeadDir.SelectedIndex==1)
					{
						pictureBox4.Image=Glyphs.TH_90;
					}
					else if (HeadDir.SelectedIndex==2)
					{
						pictureBox4.Image=Glyphs.TH_180;
					}
					else
					{
						pictureBox4.Image=Glyphs.TH_270;
					}
				}
				break;
				case 4:
				{
					if (HeadDir.SelectedIndex==0)
					{
						pictureBox4.Image=Glyphs.I_HEAD_0;
					}
					else if (HeadDir.SelectedIndex==1)
					{
						pictureBox4.Image=Glyphs.I_HEAD_90;
					}
					else if (HeadDir.SelectedIndex==2)
					{
						pictureBox4.Image=Glyphs.I_HEAD_180;
					}
					else
					{
						pictureBox4.Image=Glyphs.I_HEAD_270;
					}
				}
				break;
				case 5:
				{
					if (HeadDir.SelectedIndex==0)
					{
						pictureBox4.Image=Glyphs.HH_0;
					}
					else
					{
						pictureBox4.Image=Glyphs.HH_90;
					}
				}
				break;
			}
		}

		private void HeadPrimaryLimit_CheckedChanged(object sender, EventArgs e)
		{
			label84.Enabled=HeadPrimaryMin.Enabled=HeadPrimaryLimit.Checked;
			label85.Enabled=HeadPrimaryMax.Enabled=HeadPrimaryLimit.Checked;
		}

		/// <summary>
		/// Instead of cancelling validation, the minimum is pulled down to the maximum, so focus
		/// can still leave and min never stays above max.
		/// </summary>
		private void HeadPrimaryMin_Validating(object sender, CancelEventArgs e)
		{
			if (HeadPrimaryMin.Value>HeadPrimaryMax.Value)
			{
				HeadPrimaryMin.Value=HeadPrimaryMax.Value;
			}
		}

		/// <summary>
		/// Mirror of the rule above: the maximum is raised to the minimum when it is lower.
		/// </summary>
		private void HeadPrimaryMax_Validating(object sender, CancelEventArgs e)
		{
			if (HeadPrimaryMax.Value<HeadPrimaryMin.Value)
			{
				HeadPrimaryMax.Value=HeadPrimaryMin.Value;
			}
		}

		private void pictureBox3_MouseDown(object sender, MouseEventArgs e)
		{
			// Clicking the head picture steps to the next head type and wraps to the first; with
			// six entries, index 5 goes to 0.
			HeadType.SelectedIndex=(HeadType.SelectedIndex+1)%HeadType.Items.Count;
		}

		private void pictureBox4_MouseDown(object sender, MouseEventArgs e)
		{
			HeadDir.SelectedIndex=(HeadDir.SelectedIndex+1)%HeadDir.Items.Count;
		}

		private void comboBox2_SelectedIndexChanged_1(object sender, EventArgs e)
		{
			SelectTab();
		}

		/// <summary>
		/// Shows a single tab page at a time, chosen by comboBox2's index into pages, so that index
		/// must be a valid position in pages. Focus then returns to the combo box.
		/// </summary>
		private void SelectTab()
		{
			tabControl1.TabPages.Clear();
			tabControl1.TabPages.Add(pages[comboBox2.SelectedIndex]);
			comboBox2.Focus();
		}

		private void DrillOnFirst_CheckedChanged(object sender, EventArgs e)
		{
			DrillToolPos.Enabled=DrillOnFirst.Checked;
		}

		private void ActivatePassword_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		private void MarkingSelectFontBtn_Click(object sender, EventArgs e)
		{

			// The font dialog starts from the font name currently shown; the label and the marking
			// font change only when the dialog returns OK.
			using (SelectFontForm form=new SelectFontForm(MarkingFontLabel.Text))
			{
				if (form.ShowDialog()==DialogResult.OK)
				{
					MarkingFontLabel.Text=form.SelectedFont.Name;
					SetMarkingFont();
				}
			}
		}
		
		private void MarkingSpecial_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		private void MarkOnFirst_CheckedChanged(object sender, EventArgs e)
		{
			UpdateLogic();
		}

		private void label17_Click(object sender, EventArgs e)
		{

		}

		private void MarkingLabelDir_SelectedIndexChanged(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// With automatic rotation the tube picture comes from the Tube_ set, and otherwise from
		/// the TUBE_V set. Indexes 1–3 give 90, 180 and 270, and any other index gives 0.
		/// </summary>
		private void comboBox3_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (TubeRotAuto.Checked)
			{
				if (TubeDirection.SelectedIndex==1)
					TubeImage.Image=Glyphs.Tube_90;
				else if (TubeDirection.SelectedIndex==2)
					TubeImage.Image=Glyphs.Tube_180;
				else if (TubeDirection.SelectedIndex==3)
					TubeImage.Image=Glyphs.Tube_270;
				else
					TubeImage.Image=Glyphs.Tube_0;
			}
			else
			{
				if (TubeDirection.SelectedIndex==1)
					TubeImage.Image=Glyphs.TUBE_V90;
				else if (TubeDirection.SelectedIndex==2)
					TubeImage.Image=Glyphs.TUBE_V180;
				else if (TubeDirection.SelectedIndex==3)
					TubeImage.Image=Glyphs.TUBE_V270;
				else
					TubeImage.Image=Glyphs.TUBE_V0;
			}
		}

		private void TubeRotAuto_CheckedChanged(object sender, EventArgs e)
		{
			
			// Reverse rotation and the linear axis apply only with automatic rotation. The lap
			// field needs both automatic rotation and the linear axis. The V-height field follows
			// the V-block option.
			TubeReverseRotation.Enabled=TubeLinearAxis.Enabled=TubeRotAuto.Checked;
			label29.Enabled=TubeLap.Enabled=TubeRotAuto.Checked&&TubeLinearAxis.Checked;
			label35.Enabled=TubeVHeight.Enabled=TubeRotVBlock.Checked;

			// Re-runs the direction handler because the tube picture family depends on
			// TubeRotAuto.
			comboBox3_SelectedIndexChanged(sender,e);
			// Picture priority: automatic rotation first, then V-block, then table.
			if (TubeRotAuto.Checked)
			{
				pictureBox5.Image=Glyphs.TUBE_ROT;
			} 
			else if (TubeRotVBlock.Checked)
			{
				pictureBox5.Image=Glyphs.Tube_VBLOCK;
			}
			else
			{
				pictureBox5.Image=Glyphs.TUBE_TABLE;
			}
		}

		private void TubeLinearAxis_CheckedChanged(object sender, EventArgs e)
		{
			label29.Enabled=TubeLap.Enabled=TubeRotAuto.Checked&&TubeLinearAxis.Checked;
		}

		private void AddQuality_Click(object sender, EventArgs e)
		{
			string name="";

			if (!DALVEREX.DORROTRA.InputStringForm.Show(DALVEREX.DORROTRA.LTF.Name,"",ref name,false))
				return;

			// Duplicate names are refused regardless of case, because both sides are compared
			// upper-cased; "fine" matches "FINE".
			for (int i=0;i<mac.Qualities.Length;i++)
			{
				if (mac.Qualities[i].Name.ToUpperInvariant()==name.ToUpperInvariant())
				{
					MessageBox.Show(DALVEREX.DORROTRA.LTF.NameAlreadyExists);
					return;
				}
			}
			// 0.9 is the value offered by default, and the quality is added only when the input
			// returns OK.
			double v=0.9;
			if (DALVEREX.DORROTRA.CoreAPI.GetDouble(ref v,DALVEREX.DORROTRA.LTF.Value,0.01,2,"")==DALVEREX.DORROTRA.InputResult.OK)
			{
				// Qualities is an array, so it is copied into a list, extended and written back.
				// The new quality goes at the end and is also added to AWJAvailableQualities.
				List<AbrasiveQuality> lQ=new List<AbrasiveQuality>();
				foreach (AbrasiveQuality q in mac.Qualities)
				{
					lQ.Add(q);
				}
				AbrasiveQuality ab=new AbrasiveQuality(name,v);
				lQ.Add(ab);
				mac.AWJAvailableQualities.Add(ab);
				mac.Qualities=lQ.ToArray();
				UpdateQualities();
			}
		}

		private void RemoveQuality_Click(object sender, EventArgs e)
		{
			// The last remaining quality cannot be removed.
			if (mac.Qualities.Length<2)
			{
				return;
			}

			int l=AWJAbrasiveQualities.SelectedIndex;
			if (l<0)
			{
				return;
			}
			// Default button is No, so pressing Enter keeps the quality.
			if (MessageBox.Show(DALVEREX.DORROTRA.LTF.AreYouSure,DALVEREX.DORROTRA.LTF.Delete,MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2)==DialogResult.No)
			{
				return;
			}

			// The list selection index is used directly as the array index, so the list must be in
			// the same order as mac.Qualities.
			if (mac.AWJAvailableQualities.Contains(mac.Qualities[l]))
			{
				mac.AWJAvailableQualities.Remove(mac.Qualities[l]);
			}
			// Copies every quality except the one at the selected index back into a new array.
			List<AbrasiveQuality> lQ=new List<AbrasiveQuality>();
			for (int i=0;i<mac.Qualities.Length;i++)
			{
				if (l!=i)
				{
					lQ.Add(mac.Qualities[i]);
				}
			}
			mac.Qualities=lQ.ToArray();
			UpdateQualities();
		}

		private void UseRTCP_CheckedChanged(object sender, EventArgs e)
		{
			panel7.Enabled=UseRTCP.Checked;
			panel8.Enabled=UseRTCP.Checked;
		}

		#region IHelpIDOverride Members

		public string HelpID
		{
			get
			{
				// The help ID is "M" followed by the selected tab's Tag string; a null Tag yields
				// just "M" because string concatenation treats null as empty.
				string i=(string)tabControl1.SelectedTab.Tag;
				return "M" + i;
			}
		}

		#endregion

		private void button5_Click(object sender, EventArgs e)
		{
			// The default new name is the current machine name with "_Copy" appended.
			string name=mac.Name+"_Copy";
			if (!DALVEREX.DORROTRA.InputStringForm.Show(DALVEREX.DORROTRA.LTF.Name,DALVEREX.DORROTRA.LTF.SaveAs,ref name,true))
				return;
			// Characters that are not allowed in file names become '_' before the name is used to
			// build the .IMD path.
			foreach (char c in Path.GetInvalidFileNameChars())
			{
				name=name.Replace(c,'_');
			}
			string filepath=DALVEREX.DORROTRA.CoreAPI.PathShared+"Machines\\"+name+".IMD";
			string orig=DALVEREX.DORROTRA.CoreAPI.PathShared+"Machines\\"+mac.Name+".IMD";

			// The current machine's .IMD must already exist, since it is the source of the copy.
			if (!File.Exists(orig))
			{
				MessageBox.Show(DALVEREX.DORROTRA.LTF.FileNotFound);
				return;
			}
			// An existing target is overwritten only after the user answers Yes.
			if ((File.Exists(filepath))&&(MessageBox.Show(this,DALVEREX.DORROTRA.LTF.ThisFileAllreadyExistsOverwrite,DALVEREX.DORROTRA.LTF.SaveAs,MessageBoxButtons.YesNo)!=DialogResult.Yes))
				return;
			// The file is copied first and SaveMac runs while mac.Name still holds the old name.
			// Only afterwards are the name and window title switched, and the dialog result set to
			// OK.
			File.Copy(orig,filepath,true);
			SaveMac();
			mac.Name=name;
			Text=mac.Name;
			DialogResult=DialogResult.OK;
		}

		private void LeadAlgorithm_SelectedIndexChanged(object sender, EventArgs e)
		{
			mac.LeadAlgorithmName=LeadAlgorithm.Text;
		}

		private void OrganizerStart_SelectedIndexChanged(object sender, EventArgs e)
		{
			mac.OrganizerStartScript=OrganizerStart.Text;
			// The edit button is available only when an entry other than the first is selected.
			button7.Enabled=OrganizerStart.SelectedIndex>0;
		}

		private void OrganizerRegister_SelectedIndexChanged(object sender, EventArgs e)
		{
			mac.OrganizerRegisterScript=OrganizerRegister.Text;
			button8.Enabled=OrganizerRegister.SelectedIndex>0;
		}

		private void UseClamps_CheckedChanged(object sender, EventArgs e)
		{
			ClampTop.Enabled=ClampBottom.Enabled=UseClamps.Checked;
			ClampLeft.Enabled=ClampRight.Enabled=label100.Enabled=label101.Enabled=label102.Enabled=label103.Enabled=UseClamps.Checked;
		}

		private void ArcVectors_CheckedChanged(object sender, EventArgs e)
		{

		}

		private void HeadPrimaryReversed_CheckedChanged(object sender, EventArgs e)
		{

		}

		private void HeadSecondaryPrefer_SelectedIndexChanged(object sender, EventArgs e)
		{

			// Forbidden tilt is editable unless preference index 2 is chosen.
			MaxForbiddenTilt.Enabled=label106.Enabled=HeadSecondaryPrefer.SelectedIndex!=2;
		}

		private void SixAxisDirection_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The six-axis preview reuses the tube glyphs: indexes 1–3 give 90, 180 and 270, and
			// anything else gives 0.
			if (SixAxisDirection.SelectedIndex==1)
				SixAxisImage.Image=Glyphs.Tube_90;
			else if (SixAxisDirection.SelectedIndex==2)
				SixAxisImage.Image=Glyphs.Tube_180;
			else if (SixAxisDirection.SelectedIndex==3)
				SixAxisImage.Image=Glyphs.Tube_270;
			else
				SixAxisImage.Image=Glyphs.Tube_0;
		}

		private void SixAxisImage_MouseDown(object sender, MouseEventArgs e)
		{
			// Clicking the picture cycles the direction and wraps back to the first entry.
			SixAxisDirection.SelectedIndex=(SixAxisDirection.SelectedIndex+1)%SixAxisDirection.Items.Count;
		}

		private void SixAxisExists_CheckedChanged(object sender, EventArgs e)
		{
			panel9.Enabled=SixAxisExists.Checked;
		}

		private void SheetValueScript_SelectedIndexChanged(object sender, EventArgs e)
		{
			mac.SheetValueName=SheetValueScript.Text;
		}

		private void button9_Click(object sender, EventArgs e)
		{
			// Index 0 means no script is set, index 1 opens the built-in script from PathLSP, and
			// any other entry is read from the startup folder.
			if (SheetValueScript.SelectedIndex==0)
			{
				MessageBox.Show(LTF.SheetValueScriptIsNone);
				return;
			}
			if (SheetValueScript.SelectedIndex==1)
			{
				EditScript(DALVEREX.DORROTRA.CoreAPI.PathLSP,LTF.SheetValueScriptBuildInName);
				return;
			}
			EditScript(DALVEREX.DORROTRA.CoreAPI.PathShared+"startup\\",SheetValueScript.Text);
		}
		/// <summary>
		/// Builds the file path as path + name + ".lsp", so path must end with a separator. A
		/// missing file only produces a message showing the full path; otherwise a modal editor
		/// opens on it with a new DORROTRALispEngine.
		/// </summary>
		void EditScript(string path,string name)
		{
			string p=path+name+".lsp";
			if (!System.IO.File.Exists(p))
			{
				MessageBox.Show(p+ " "+DALVEREX.DORROTRA.LTF.doesNotExist);
				return;
			}
			LispEditor.LispEditForm3 d=LispEditor.LispEditForm3.CreateForAppEdit(new DORROTRALispEngine(),null,p);
			d.ShowDialog();
		}

		private void button8_Click(object sender, EventArgs e)
		{
			EditScript(DALVEREX.DORROTRA.CoreAPI.PathShared+"organizer\\",OrganizerRegister.Text);
		}

		private void button7_Click(object sender, EventArgs e)
		{
			EditScript(DALVEREX.DORROTRA.CoreAPI.PathShared+"organizer\\",OrganizerStart.Text);
		}

		private void button6_Click(object sender, EventArgs e)
		{
			// Index 0 edits a fixed script name under PathLSP; other entries edit the selected
			// script in the startup folder.
			if (LeadAlgorithm.SelectedIndex==0)
			{
				EditScript(DALVEREX.DORROTRA.CoreAPI.PathLSP,"PEnreplleadsys");
			}
			else
			{
				EditScript(DALVEREX.DORROTRA.CoreAPI.PathShared+"startup\\",LeadAlgorithm.Text);
			}
		}

		private void MachineLayoutTemplate_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Index 0 stores an empty template. In every case the current drawing's template
			// visibility is then switched on.
			if (MachineLayoutTemplate.SelectedIndex==0)
			{
				mac.MachineTemplate="";
			} 
			else
			{
				mac.MachineTemplate=MachineLayoutTemplate.Text;
			}
			DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.Variables.MachineTemplateVisible=true;
		}
	}
}
