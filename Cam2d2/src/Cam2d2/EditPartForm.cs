/*
 * Edits the ordered operations of one placed part. UpdateList fills GroupList from
 * shared.EditedPart.Part.Operations. Selecting an item runs GroupList_SelectedIndexChanged, which
 * copies that operation's values into the controls while the updating and updatinglead flags block
 * write-back. Most change handlers then call shared.NewPart, write one control's value into the
 * operation, clear the operation and part caches and request a redraw. Load reads the sort choice,
 * the attribute list and the default attribute from user settings, and FormClosing writes them
 * back under the same quid keys.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using System.Linq;

namespace Cam2d2
{
	/// <summary>
	/// Dialog for editing the operations of one placed part. Picking tasks are handed back to the
	/// calling command: a button sets Action and hides the form, and the caller reads Action.
	/// </summary>
	public class EditPartForm : Form
	{
		/// <summary>
		/// What the caller should do after the form hides. Close is also set when the user closes
		/// the window.
		/// </summary>
		public enum UserAction
		{
			/// <summary>
			/// Set by button10.
			/// </summary>
			PickZeroPoint,
			Close,
			Rapid,
			/// <summary>
			/// Set by button1. The caller can read the public comboSort for the chosen order.
			/// </summary>
			Sort,
			/// <summary>
			/// Set by MoveLeadBtn, which is enabled only for a closed contour.
			/// </summary>
			MoveLead,
			/// <summary>
			/// Set by button12, together with LoopRadius.
			/// </summary>
			ToggleLoops,
			/// <summary>
			/// Set by button8, and only when more than one tool is in play.
			/// </summary>
			ToolSetup,
			/// <summary>
			/// Set by button11.
			/// </summary>
			PickLead,
			/// <summary>
			/// Set by button13.
			/// </summary>
			CloneLead
		}
		
		/// <summary>
		/// The user's own tilt. Tilt shows the machine maximum while ByMachine is checked, so this
		/// field keeps the value to restore and store.
		/// </summary>
		double tiltval;
		
		/// <summary>
		/// Supplied by the constructor. Every edit reads and writes the part, the selected index
		/// and the modified flag through it.
		/// </summary>
		CommandEditPart.SharedVariables shared;
		/// <summary>
		/// Set in EditPartForm_Load by CamAPI.GetMatMacOrDefault and null before that, so any
		/// handler that reads mac or mat depends on Load having run.
		/// </summary>
		Machine2 mac;
		Material2 mat;
		
		/// <summary>
		/// Each action handler sets this just before it sets Visible to false.
		/// </summary>
		public UserAction Action;
		/// <summary>
		/// True while GroupList_SelectedIndexChanged fills the controls, so that change handlers
		/// don't write the displayed values back into the operation.
		/// </summary>
		bool updating;
		/// <summary>
		/// True while the lead and loop fields are filled from code, or while the selected
		/// operation is not a plain PrepCut, so their Validated and CheckedChanged handlers skip
		/// UpdateLead and UpdateLoops. It starts true so nothing is written before the first
		/// PrepCut has been shown.
		/// </summary>
		bool updatinglead = true;
		
		/// <summary>
		/// Passed out to the caller with the ToggleLoops action.
		/// </summary>
		public double LoopRadius;
		
		/// <summary>
		/// Holds the two tooltips, which are created with this container and disposed with it in
		/// Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button BtnClose;
		private System.Windows.Forms.Button BtnUp;
		private System.Windows.Forms.Button BtnDown;
		private System.Windows.Forms.Button BtnErase;
		public System.Windows.Forms.ListBox GroupList;
		public System.Windows.Forms.Button BtnRapid;
		private PiercingCombo piercingCombo1;
		private System.Windows.Forms.GroupBox groupBox2;
		private DALVEREX.DORROTRA.UniEdit LeadoutAngle;
		private DALVEREX.DORROTRA.UniEdit LeadoutRadius;
		private DALVEREX.DORROTRA.UniEdit LeadoutLength;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private DALVEREX.DORROTRA.UniEdit LeadinAngle;
		private DALVEREX.DORROTRA.UniEdit LeadinRadius;
		private DALVEREX.DORROTRA.UniEdit LeadinLength;
		public System.Windows.Forms.ComboBox comboSort;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Button button10;
		private DALVEREX.DORROTRA.UniEdit ZeroY;
		private DALVEREX.DORROTRA.UniEdit ZeroX;
		private System.Windows.Forms.Button BtnStop;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button button9;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.GroupBox groupBox6;
		private DALVEREX.DORROTRA.UniEdit DeltaToolDiam;
		private DALVEREX.DORROTRA.UniEdit Overcut;
		private System.Windows.Forms.Button MoveLeadBtn;
		private System.Windows.Forms.Button SelectLeadBtn;
		private System.Windows.Forms.Button button4;
		private DALVEREX.DORROTRA.UniLabel LeadGap;
		private System.Windows.Forms.CheckBox ShowArrows;
		private System.Windows.Forms.CheckBox ToggleStart;
		private System.Windows.Forms.Button button5;
		private System.Windows.Forms.Button button6;
		private System.Windows.Forms.ComboBox Attributes;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ToolTip toolTip2;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.Label groupBox3;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.CheckBox ByMachine;
		private DALVEREX.DORROTRA.UniEdit Tilt;
		private DALVEREX.DORROTRA.UniEdit TurnAngle;
		private DALVEREX.DORROTRA.UniEdit LoopMinRadius;
		private System.Windows.Forms.Button button12;
		private System.Windows.Forms.Button button7;
		private System.Windows.Forms.RadioButton LoopsOff;
		private System.Windows.Forms.RadioButton AllCorners;
		private System.Windows.Forms.RadioButton UseRules;
		private System.Windows.Forms.GroupBox groupBox7;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button button8;
		private System.Windows.Forms.Button button11;
		private System.Windows.Forms.CheckBox UseQuality;
		private QualityCombo qualityCombo1;
		private DALVEREX.DORROTRA.UniEdit Standoff;
		private System.Windows.Forms.GroupBox Engagement;
		private System.Windows.Forms.RadioButton SpeedByEdgeLength;
		private System.Windows.Forms.RadioButton SpeedByThickness;
		private System.Windows.Forms.CheckBox TiltedPiercing;
		private System.Windows.Forms.Button button13;
		
		public EditPartForm(CommandEditPart.SharedVariables shared, Drawing drawing)
		{
			InitializeComponent();
			
			// Runs after InitializeComponent so that the controls it translates already exist.
			Translator.TranslateForm(this, true);
			
			this.shared = shared;

			// Index 1 is tabPage2, which holds panel1 with the lead controls.
			tabControl1.SelectedIndex = 1;
		}
		
		/// <summary>
		/// Rebuilds the list from the part's operations. It keeps shared.SelectedGroup when that is
		/// still in range, otherwise selects the first item. An empty part leaves the list with no
		/// selection.
		/// </summary>
		public void	UpdateList()
		{
			// ZeroX and ZeroY are read-only displays, so they are refreshed on every rebuild of
			// the list.
			ZeroX.Value = shared.EditedPart.ZeroPoint.x;
			ZeroY.Value = shared.EditedPart.ZeroPoint.y;
			
			GroupList.Items.Clear();
			foreach (PrepBase pc in shared.EditedPart.Part.Operations)
			{
				// GroupList is owner-drawn and GroupList_DrawItem builds its own text from the
				// operation, so these strings set the item count rather than what is painted.
				if (pc.Name == LTF.Cut)
				{
					GroupList.Items.Add(pc.ToString());
				}
				else
				{
					GroupList.Items.Add(pc.Name);
				}
			}

			// Example: SelectedGroup is 5 but only 3 operations remain, so the first test fails;
			// Clear has left no selection, so the second branch selects item 0.
			if (shared.SelectedGroup >= 0 && shared.SelectedGroup < GroupList.Items.Count)
			{
				GroupList.SelectedIndex = shared.SelectedGroup;
			}
			else if (GroupList.SelectedIndex < 0 && GroupList.Items.Count > 0)
			{
				GroupList.SelectedIndex = 0;
			}
			
			shared.UpdateArrows();
		}
		
		/// <summary>
		/// Same path as closing the window: Action becomes Close and the form hides.
		/// </summary>
		void	BtnClose_Click(object sender, EventArgs e)
		{
			CloseForm();
		}
		
		void	EditPartForm_Load(object sender, EventArgs e)
		{
			// BtnClose is also the AcceptButton, so pressing Enter closes the form.
			BtnClose.Focus();
			
			label3.Text = LTF.MachineDefaults;

			// These start disabled; GroupList_SelectedIndexChanged turns them on again according
			// to the operation type.
			UseQuality.Checked = false;
			qualityCombo1.Enabled = false;
			Engagement.Enabled = false;
			TiltedPiercing.Enabled = false;

			// mac and mat must be set before anything that reads them. UpdateList below triggers
			// selection handlers that use mac.
			CamAPI.GetMatMacOrDefault(out mat, out mac);
			
			piercingCombo1.Populate(mac);
			
			// Tool diameter delta can only be edited when the machine's internal compensation mode
			// is below 2.
			DeltaToolDiam.Enabled = (mac.InternalToolCompensationI < 2);
			
			// Falls back to the cut attribute when no default is saved.
			string defatt = LTF.Cut;
			
			List<string> l = new List<string>();
			
			using(UserConfig uc = new UserConfig(quid.vVsktwl3Q8gg4Fqg8jZ(), false, false))
			{
				// Index 0 is used when no sort choice is saved. FormClosing writes this same key.
				comboSort.SelectedIndex = uc.Int(quid.btXF0MvWKYuPWC46ARG3(),0);
				// When no list is saved, the list holds a single entry, the cut attribute.
				string[] list = uc.String(quid.VUL3PkUIhewiJk9irjmV(), LTF.Cut).Split(';');
				l.AddRange(list);
				defatt = uc.String(quid.zFXqoTuIqwh7DaaKB3OA(), LTF.Cut);
			}
						
			// The offered attributes are the saved list plus every non-default attribute already
			// on the part. They are sorted and made unique so that duplicates from both sources
			// show once.
			foreach (PrepBase pc in shared.EditedPart.Part.Operations)
			{
				if (pc.Attribute != LTF.Cut)
				{
					l.Add(pc.Attribute);
				}
			}
			
			l.Sort();
			
			Attributes.Items.AddRange(Calc.Unique<string>(l).ToArray());

			// If the saved default is no longer in the list, this sets the index to -1, which
			// leaves no selection.
			Attributes.SelectedIndex = Attributes.Items.IndexOf(defatt);
			
			// Runs last because selecting an operation looks up its attribute in the Attributes
			// combo, which must be filled first. Setting Attributes.SelectedIndex above raises
			// Attributes_SelectedIndexChanged, and on the first load that handler returns early
			// because GroupList has no selection yet.
			UpdateList();
		}

		void	EditPartForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Writes the keys that EditPartForm_Load reads.
			using(UserConfig uc = new UserConfig(quid.vVsktwl3Q8gg4Fqg8jZ(), false, false))
			{
				uc[quid.btXF0MvWKYuPWC46ARG3()] = comboSort.SelectedIndex;
				
				// Every combo item is saved, including attributes taken from the part or typed in
				// by the user, so they are offered again on the next load.
				string[] sl = new string[Attributes.Items.Count];
				for (int i = 0; i < Attributes.Items.Count; i++)
				{
					sl[i] = Attributes.Items[i].ToString();
				}
				
				string v = string.Join(quid.VP07cu3TxCoSCZZItWmN(), sl);
				
				uc[quid.VUL3PkUIhewiJk9irjmV()] = v;
                // The shown attribute becomes the default that Load selects next time.
                uc[quid.zFXqoTuIqwh7DaaKB3OA()] = Attributes.Text;
            }
			
			// The close is cancelled and the form is only hidden, so the same instance can be
			// shown again and the caller can read Action.
			e.Cancel = true;
			
			CloseForm();
		}
		/// <summary>
		/// Shared by the close button and FormClosing. Hiding the form keeps the controls and their
		/// values for the next time it is shown.
		/// </summary>
		private void CloseForm()
		{
			Action = UserAction.Close;
			Visible = false;
		}
		
		void	EditPartForm_Shown(object sender, EventArgs e)
		{
			
		}
		
		/// <summary>
		/// Loads the selected operation into the controls. PrepCut4 and PrepCut4Slave are tested
		/// before PrepCut, and each type gets its own set of enabled controls.
		/// </summary>
		void	GroupList_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Both flags are raised before any control is set, because setting Checked or Value
			// below can raise change events.
			updating = true;
			updatinglead = true;

			// SelectedGroup is set first because the lookups below, and the other handlers, read
			// the operation through it.
			shared.SelectedGroup = GroupList.SelectedIndex;

			// panel2 holds the loop settings. It stays disabled unless the PrepCut branch enables
			// it for NormalBevel.
			panel2.Enabled = false;
			
			PrepBase pb = shared.EditedPart.Part.OperationsGet(shared.SelectedGroup);
			Attributes.SelectedIndex = Attributes.Items.IndexOf(pb.Attribute);
			
			// An attribute that is not in the combo is added so it can be shown. The default cut
			// attribute is left unselected instead.
			if (Attributes.SelectedIndex < 0 && pb.Attribute != LTF.Cut)
			{
				Attributes.SelectedIndex = Attributes.Items.Add(pb.Attribute);
			}
			
			// This first chain sets which controls are enabled; the second chain below loads the
			// values. A PrepCut4 keeps its kerf delta editable whatever the machine's compensation
			// mode.
			if (shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) is PrepCut4)
            {
                DeltaToolDiam.Enabled = true;
                Attributes.Enabled = button5.Enabled = button6.Enabled = true;
            }
	        else if (shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) is PrepCut4Slave)
            {
                DeltaToolDiam.Enabled = false;
                Attributes.Enabled = button5.Enabled = button6.Enabled = false;
            }
            else
            {
                DeltaToolDiam.Enabled = (mac.InternalToolCompensationI < 2);
                Attributes.Enabled = button5.Enabled = button6.Enabled = true;
            }
			
			// Rapid is offered for every operation except a PrepMark.
			BtnRapid.Enabled = !(shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) is PrepMark);

			// PrepCut4 and PrepCut4Slave both disable the lead panel and the quality controls.
			// Only PrepCut4 loads a kerf delta value.
			if (shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) is PrepCut4)
			{
				PrepCut4 pc = shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) as PrepCut4;
				
				DeltaToolDiam.Value = pc.DeltaKerf;

				groupBox3.Enabled = false;
				panel1.Enabled = false;
				
				groupBox3.Text = LTF.Lead;
				
				label3.Text = LTF.MachineDefaults;
				
				UseQuality.Checked = false;
				qualityCombo1.Enabled = false;
				Standoff.Enabled = false;
				Engagement.Enabled = false;
				TiltedPiercing.Enabled = false;
			}
			else if (shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) is PrepCut4Slave)
			{
				PrepCut4Slave pc = shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) as PrepCut4Slave;
				
				DeltaToolDiam.Enabled = false;

				groupBox3.Enabled = false;
				panel1.Enabled = false;
				
				groupBox3.Text = LTF.Lead;
				
				label3.Text = LTF.MachineDefaults;
				
				UseQuality.Checked = false;
				qualityCombo1.Enabled = false;
				Standoff.Enabled = false;
				Engagement.Enabled = false;
				TiltedPiercing.Enabled = false;
			}
			else if (shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) is PrepCut)
			{
				updatinglead = true;
				
				groupBox3.Enabled = true;
				panel1.Enabled = true;
				
				PrepCut pc = shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) as PrepCut;
				
				// Engagement speed, tilted piercing and the loop panel apply only when the cut's
				// bevel is NormalBevel.
				Engagement.Enabled = pc.bevel == BevelMode.NormalBevel;
				TiltedPiercing.Enabled = pc.bevel == BevelMode.NormalBevel;
				// The checkbox shows the inverse of VerticalPiercing, and UpdateLead writes it
				// back inverted in the same way.
				TiltedPiercing.Checked = !pc.Lead.VerticalPiercing;
				
				// Both radio buttons raise SpeedByThickness_CheckedChanged, which stores
				// SpeedByThickness.Checked.
				SpeedByThickness.Checked = (pc.SpeedByThickness);
				SpeedByEdgeLength.Checked = !(pc.SpeedByThickness);
				
				panel2.Enabled = pc.bevel == BevelMode.NormalBevel;

				// updating is true at this point, so ToggleStart_CheckedChanged returns without
				// writing.
				ToggleStart.Enabled = true;
				ToggleStart.Checked = pc.ToggleStart;
				
				PartPoly pp = pc.GetPoly();
				// Moving the lead needs a closed contour. An open contour whose ends lie within
				// 1e-6 of each other also counts as closed.
				MoveLeadBtn.Enabled = pp.Closed || (pp.Start.Distance(pp.End) < 1e-6);
				
				// tiltval must be set before ByMachine.Checked, because ByMachine_CheckedChanged
				// reads tiltval when it sets Tilt.
				this.tiltval = pc.BevelLoops.Tilt;
				
				// Example: TiltByMachine is set, the stored tilt is 20 and HeadMaxTilt is 45, so
				// the box shows 45 while tiltval stays 20.
				Tilt.Value = pc.BevelLoops.TiltByMachine ? mac.HeadMaxTilt : pc.BevelLoops.Tilt;
				// Changing Checked raises ByMachine_CheckedChanged, which sets Tilt in the same
				// way and returns before UpdateLoops because updatinglead is true.
				ByMachine.Checked = pc.BevelLoops.TiltByMachine;
				
				TurnAngle.Value = pc.BevelLoops.TurnAngle;
				
				LoopMinRadius.Value = pc.BevelLoops.LoopRadius;
				
				
				// UseRules is the fallback. LoopsOff wins when both Off and All are set.
				UseRules.Checked = true;
				AllCorners.Checked = false;
				LoopsOff.Checked = false;
				
				if (pc.BevelLoops.Off)
				{
					LoopsOff.Checked = true;
				}
				else if (pc.BevelLoops.All)
				{
					AllCorners.Checked = true;
				}
				Tilt.Enabled = !ByMachine.Checked;
				
				
				
				Lead lead = pc.Lead;
				
				// The groupBox3 label holds the lead name. UpdateLead and SelectLeadBtn_Click read
				// the name back from it.
				groupBox3.Text = lead.Name;
				
				piercingCombo1.SelectedPiercingType = lead.Piercing;
				DeltaToolDiam.Value = pc.DeltaKerf;
				LeadinAngle.Value = lead.InAngle;
				LeadinRadius.Value = lead.InRadius;
				LeadinLength.Value = lead.InLength;
				LeadoutAngle.Value = lead.OutAngle;
				LeadoutRadius.Value = lead.OutRadius;
				LeadoutLength.Value = lead.OutLength;
				
				// The box shows the overcut as a length, which CalcOvercut derives from the stored
				// ratio.
				Overcut.Value = CalcOvercut(pc);
				double lg = CalcLeadGap(pc);
				// A gap of double.MaxValue means there is no distance to show, so the label is
				// hidden instead of showing a huge number.
				if (lg >= double.MaxValue)
				{
					LeadGap.Value = 0;
					LeadGap.Visible = false;
				}
				else
				{
					LeadGap.Value = lg;
					LeadGap.Visible = true;
				}
				
				// From here on, edits to the lead fields are written back again.
				updatinglead = false;
				
				Standoff.Enabled = true;
				Standoff.Value = pc.Standoff;
				
				// Changing UseQuality.Checked here raises UseQuality_CheckedChanged, which calls
				// UpdateQuality for the selected operation.
				if (pc.QualityOverride == Quality.None)
				{
					label3.Text = LTF.Part;
					UseQuality.Checked = false;
					qualityCombo1.Enabled = false;
				}
				else
				{
					label3.Text = LTF.Cut;
					UseQuality.Checked = true;
					qualityCombo1.Enabled = true;
					qualityCombo1.SelectedQuality = pc.QualityOverride;
				}
			}
			else
			{
				groupBox3.Enabled = false;
				panel1.Enabled = false;
				
				groupBox3.Text = LTF.Lead;
				
				label3.Text = LTF.MachineDefaults;
				
				UseQuality.Checked = false;
				qualityCombo1.Enabled = false;
				Standoff.Enabled = false;
				
				ToggleStart.Enabled = false;
			}
			
			updating = false;
			
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}

		/// <summary>
		/// The overcut is the length added beyond the contour. ParametricLength is a length ratio
		/// whose sign gives the direction. For example, a length of 100 with a ratio of 1.05 or
		/// -1.05 gives an overcut of 5.
		/// </summary>
		double CalcOvercut(PrepCut pc)
		{
			double rat = pc.ParametricLength;
			double len = pc.GetPoly().Length;
			// A ratio whose magnitude is below 1 gives a negative overcut. For example, 0.98 on a
			// length of 100 gives -2.
			return len * Math.Abs(rat) - len;
		}

		/// <summary>
		/// This reverses CalcOvercut and keeps the sign of the current direction. For example, an
		/// overcut of 5 on a length of 100 gives 1.05, or -1.05 if the ratio was negative.
		/// </summary>
		double CalcLengthFromOvercut(PrepCut pc, double oc)
		{
			double dir = pc.ParametricLength;
			double len = pc.GetPoly().Length;
			double rat = oc / len;
			double res = rat + 1;
			if (dir < 0)
			{
				res = -res;
			}
			return res;
		}

		/// <summary>
		/// BtnRapid is disabled for a PrepMark, so this action never comes from a mark.
		/// </summary>
		void	BtnRapid_Click(object sender, EventArgs e)
		{
			Action = UserAction.Rapid;
			this.Visible = false;
		}
		
		void	BtnErase_Click(object sender, EventArgs e)
		{
			int idx = GroupList.SelectedIndex;
			if (idx < 0)
			{
				return;
			}
			
			// Every edit in this form calls shared.NewPart before it changes the part.
			shared.NewPart(false, false);
			
			shared.EditedPart.Part.OperationsRemoveAt(idx);
			
			// After removing an operation, the selection stays on the same index, or moves to the
			// one before it when the last item was removed.
			if (idx < shared.EditedPart.Part.OperationsCount)
			{
				shared.SelectedGroup = idx;
			}
			else if (idx - 1 < shared.EditedPart.Part.OperationsCount)
			{
				idx--;
				if (idx >= 0)
				{
					shared.SelectedGroup = idx;
				}
			}
			
			// A part with no operations left is removed from its cut order. If the cut order then
			// has no nodes, the cut order entity itself is erased.
			if (shared.EditedPart.Part.OperationsCount <= 0)
			{
				// If the lookup gives null, the part is in no cut order and nothing is changed
				// there.
				LinkListNode<Entity> lln = CamAPI.CutOrderOfPart(shared.entity);
				if (lln != null)
				{
					EntityCutOrder eco = lln.Data as EntityCutOrder;
					// Only the first node that refers to the part is removed, then the loop stops.
					for (int i = 0; i < eco.Nodes.Count; i++)
					{
						if (eco.Nodes[i].PartNode == shared.entity)
						{
							var node = eco.Nodes[i];
							eco.Nodes.RemoveAt(i);
							
							if (node.PartNode != null && (node.PartNode.Data is EntityPart))
							{
								// The part's Guid is also removed from the associated parts, so
								// the cut order no longer refers to it.
								eco.AssociatedParts.Remove((node.PartNode.Data as EntityPart).Guid);	
							}
							
							CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
							
							break;
						}
					}
					
					if (eco.Nodes.Count <= 0)
					{
						CoreAPI.CurrentDrawing.EraseEntity(lln);		
					}
				}
			}
			
			// Rebuilds the list and reselects SelectedGroup.
			UpdateList();
		}
		
		void	BtnUp_Click(object sender, EventArgs e)
		{
			int idx = GroupList.SelectedIndex;
			// The first item cannot move up.
			if (idx < 1)
			{
				return;
			}
			
			shared.NewPart(false, false);
			
			PrepBase pb = shared.EditedPart.Part.OperationsGet(idx);
			shared.EditedPart.Part.OperationsRemoveAt(idx);
			// Example: moving index 2 up removes it and inserts it at 1, so items 1 and 2 swap
			// places.
			shared.EditedPart.Part.OperationsInsert(idx - 1, pb);
			
			// SelectedGroup is set before UpdateList so that the moved item stays selected.
			shared.SelectedGroup = idx - 1;
			
			UpdateList();
		}
		
		void	BtnDown_Click(object sender, EventArgs e)
		{
			int idx = GroupList.SelectedIndex;
			if (idx < 0)
			{
				return;
			}
			// The last item cannot move down. UpdateList keeps GroupList.Items.Count equal to the
			// number of operations.
			if (idx >= GroupList.Items.Count - 1)
			{
				return;
			}
			
			shared.NewPart(false, false);
			
			PrepBase pb = shared.EditedPart.Part.OperationsGet(idx);
			shared.EditedPart.Part.OperationsRemoveAt(idx);
			// After the removal at idx, the next item has moved to idx, so inserting at idx + 1
			// puts the moved item after it. Example: idx 1 in a list of 4 swaps items 1 and 2.
			shared.EditedPart.Part.OperationsInsert(idx + 1, pb);
			
			shared.SelectedGroup = idx + 1;
			
			UpdateList();
		}
		
		void	EditPartForm_KeyDown(object sender, KeyEventArgs e)
		{
			
		}
		
		/// <summary>
		/// Writes the kerf delta only when the selected operation is a PrepCut4. NewPart is called
		/// either way.
		/// </summary>
		void	UpdateDeltaKerfPC4()
		{
			int idx = GroupList.SelectedIndex;
			if (idx < 0)
			{
				return;
			}
			
			shared.NewPart(false, false);
			
			PrepCut4 pc = shared.EditedPart.Part.OperationsGet(idx) as PrepCut4;
			
			if (pc != null)
			{
				pc.DeltaKerf = DeltaToolDiam.Value;
				
				// Both the operation cache and the part cache are cleared so that the changed
				// geometry is rebuilt before the redraw.
				pc.InvalidateCache();
				shared.EditedPart.Part.Uncache();
				
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			}
		}
				
		/// <summary>
		/// Writes every lead field, the kerf delta and the overcut into the selected operation,
		/// then rebuilds the caches and refreshes the gap label. It assumes the selected operation
		/// is a PrepCut.
		/// </summary>
		void	UpdateLead()
		{
			int idx = GroupList.SelectedIndex;
			if (idx < 0)
			{
				return;
			}
			
			// modified is reset before NewPart. The second NewPart argument is true here, while
			// the list edits pass false.
			shared.modified = false;
			
			shared.NewPart(false, true);
			
			PrepCut pc = shared.EditedPart.Part.OperationsGet(idx) as PrepCut;
			
			// DeltaKerf is written here as well, so leaving any lead field also stores the value
			// in the delta box.
			pc.DeltaKerf = DeltaToolDiam.Value;
			
			Lead lead = pc.Lead;
			lead.InAngle = LeadinAngle.Value;
			lead.InRadius = LeadinRadius.Value;
			lead.InLength = LeadinLength.Value;
			lead.OutAngle = LeadoutAngle.Value;
			lead.OutRadius = LeadoutRadius.Value;
			lead.OutLength = LeadoutLength.Value;
			lead.Piercing = piercingCombo1.SelectedPiercingType;
			lead.VerticalPiercing = !TiltedPiercing.Checked;
			lead.Name = groupBox3.Text;
			// The changed lead is assigned back to pc.Lead. This stores it whether Lead is a value
			// type or a reference type.
			pc.Lead = lead;
			
			// The overcut is stored as a ratio, so it must be converted back after the lead
			// changes.
			pc.ParametricLength = CalcLengthFromOvercut(pc, Overcut.Value);
			
			pc.InvalidateCache();
			shared.EditedPart.Part.Uncache();

			double lg = CalcLeadGap(pc);
			if (lg >= double.MaxValue)
			{
				LeadGap.Value = 0;
				LeadGap.Visible = false;
			}
			else
			{
				LeadGap.Value = lg;
				LeadGap.Visible = true;
			}
			
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}

		/// <summary>
		/// Returns the smallest distance between the cut and the pierce path. Both paths are
		/// widened by half the tool diameter and moved into the part's placement first.
		/// </summary>
		double CalcLeadGap(PrepCut pc)
		{
			Poly2d cut, pierce;
			
			pc.Cutting(out cut, out pierce, mac.ToolDiameter * 0.5, mac.ToolDiameter * 0.5, true).Transform(shared.EditedPart.Matrix);
			cut.Transform(shared.EditedPart.Matrix);
			pierce.Transform(shared.EditedPart.Matrix);
			
			// A single-node path is given a second, identical node so that Swell has a segment to
			// widen.
			if (cut.NodeCount == 1)
			{
				cut.Add(cut.Start);
			}
			
			if (pierce.NodeCount == 1)
			{
				pierce.Add(pierce.Start);
			}
			
			Poly2d cutswell = cut.Swell(mac.ToolDiameter * 0.5);
			Poly2d pierceswell = pierce.Swell(mac.ToolDiameter * 0.5);			
			
			double res = Distance2d.PolyPoly(cutswell, pierceswell, true);
			
			// The pierce diameter depends on the machine, the material and the lead's piercing
			// type.
			double pd = CamAPI.DeterminePierceDiameter(mac, mat, pc.Lead.Piercing);
			// When the pierce hole is wider than the tool, the pierce path is also measured
			// against a circle of that diameter at the cut start. The smaller of the two distances
			// wins.
			if (pd > mac.ToolDiameter)
			{
				// Example: with a tool diameter of 2 and a pierce diameter of 5, the circle has
				// radius 2.5 around the cut start.
				Circle2d cp = new Circle2d(cut.Start, pd * 0.5);
				double res2 = Distance2d.PolyPoly(pierceswell, cp.ToPoly(), true);
				if (res2 < res)
				{
					res = res2;
				}
			}
			
			return res;
		}		

		/// <summary>
		/// Shared by all six lead-in and lead-out fields and by
		/// piercingCombo1.SelectedIndexChanged.
		/// </summary>
		void	LeadinLength_Validated(object sender, EventArgs e)
		{
			if (updatinglead) { return; }
			
			UpdateLead();
		}
		
		void	button1_Click(object sender, EventArgs e)
		{
			Action = UserAction.Sort;
			Visible = false;
		}
		
		void	button10_Click(object sender, EventArgs e)
		{
			Action = UserAction.PickZeroPoint;
			Visible = false;
		}

		void	BtnStop_Click(object sender, EventArgs e)
		{
			int idx = GroupList.SelectedIndex;
			if (idx < 0)
			{
				return;
			}
			
			shared.modified = false;
			
			shared.NewPart(false, false);
			
			// Every operation is replaced by its Copy() before the one at idx is changed.
			for (int i = 0; i < shared.EditedPart.Part.OperationsCount; i++)
			{
				shared.EditedPart.Part.OperationsSet(i, shared.EditedPart.Part.OperationsGet(i).Copy());
			}
			
			PrepBase ops = shared.EditedPart.Part.OperationsGet(idx);
			
			// If the dialog is cancelled, toggling a second time below restores the original Stop.
			ops.Stop = !ops.Stop;
			
			if (ops.Stop)
			{
				string msg = ops.StopMessage;
				// def starts from the saved default, so the dialog's checkbox opens with the last
				// choice.
				bool def = DefaultConditionalStop;
				// If the stop message dialog is cancelled, the stop is turned off again. The
				// conditional choice is still saved as the new default.
				if (InputStringForm.ShowChecked(LTF.StopMessage, LTF.Conditional, ref msg, ref def))
				{
					ops.StopMessage = msg;
				}
				else
				{
					ops.Stop = !ops.Stop;
				}

				DefaultConditionalStop = def;
				// The operation takes the conditional choice even when the dialog is cancelled.
				// When Stop was switched off rather than on, no dialog opens and ConditionalStop
				// is left unchanged.
				ops.ConditionalStop = def;
			}
			
			UpdateList();
		}
		
		/// <summary>
		/// The default for the conditional checkbox in the stop dialog, kept in the user settings.
		/// </summary>
		public static bool DefaultConditionalStop
		{
			get
			{
				// Each get and each set opens its own UserConfig, so the value goes to or comes
				// from the settings store every time.
				using (UserConfig uc = new UserConfig(quid.MfrFUtFgsur6lL8Byj(), false, false))
				{
					return uc.Bool(quid.xPd5tyrlC16jdBwbOmz3(), false);
				}
			}
			set
			{
				using (UserConfig uc = new UserConfig(quid.MfrFUtFgsur6lL8Byj(), false, false))
				{
					uc[quid.xPd5tyrlC16jdBwbOmz3()] = value;
				}
			}
		}
		
		void	GroupList_DrawItem(object sender, DrawItemEventArgs e)
		{
			// DrawItem can be raised with an index of -1, which has no operation to draw.
			if (e.Index < 0)
			{
				return;
			}
			
			PrepBase p = shared.EditedPart.Part.OperationsGet(e.Index);
			
			string text = p.Name;
			// When the name equals that quid string, the operation's ToString text replaces the
			// name.
			if (p.Name == quid.VsxNbhOReZK8vqmlzhc7())
			{
				text = p.ToString();
			}
			
			text = text + quid.NxuTxJu4IiSjZ7Nxag7l() + p.Attribute;
			
			// Example: the third operation has e.Index 2 and is drawn with the number 3, so
			// numbering starts at 1.
			string t2 = quid.xRcEDaZ3f5h3j1EhlGPq() + (e.Index+1).ToString() + quid.NxuTxJu4IiSjZ7Nxag7l() + text;
			Brush f = Brushes.Black;
			
			if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
			{
				// Selected rows use the highlight text brush so the text stays readable on the
				// highlight background that DrawBackground paints.
				f = SystemBrushes.HighlightText;
			}
			
			e.DrawBackground();
			
			// The text is indented 20 pixels to leave room for the stop marker.
			e.Graphics.DrawString(t2, e.Font, f, new PointF(e.Bounds.Left + 20, e.Bounds.Top));

			// A stop is drawn as a red dot. A conditional stop also has a smaller black dot inside
			// it.
			if (p.Stop)
			{
				// The dots scale with the row height. For a 16-pixel row, the red dot is 12 pixels
				// and the black dot 8.
				int s = e.Bounds.Height;
				e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				e.Graphics.FillEllipse(Brushes.Red, new Rectangle(e.Bounds.Left + 2, e.Bounds.Top + 2, s - 4, s - 4));
				if (p.ConditionalStop)
				{
					e.Graphics.FillEllipse(Brushes.Black, new Rectangle(e.Bounds.Left + 4, e.Bounds.Top + 4, s - 8, s - 8));
				}
			}
		}
		
		/// <summary>
		/// Shows the stop message as the tooltip, but only when the selected operation has a stop.
		/// </summary>
		void	toolTip1_Popup(object sender, PopupEventArgs e)
		{
			// The tooltip text follows the selected operation, not the row under the mouse.
			int idx = GroupList.SelectedIndex;
			if (idx < 0)
			{
				e.Cancel = true;
				return;
			}
			
			PrepBase ops = shared.EditedPart.Part.OperationsGet(idx);
			
			if (!ops.Stop)
			{
				e.Cancel = true;
				return;
			}
			
			// The handler is detached while the text is set, so that SetToolTip cannot re-enter
			// this handler.
			toolTip1.Popup -= toolTip1_Popup;
            toolTip1.SetToolTip(BtnStop, LTF.Stop + quid.NuWycUaQfKCTllirl8yJ7() + ops.StopMessage);
			toolTip1.Popup += toolTip1_Popup;
		}
		
		void	button2_Click(object sender, EventArgs e)
		{
			// Adds the part's collision geometry to the drawing as a yellow region. The part
			// itself is not changed.
			CadAPI.AddRegion(new Region2d(shared.EditedPart.CollisionGeometry(false, true, true, false)), CadColor.Yellow);
		}
		
		/// <summary>
		/// Moves the selected operation to the top of the list.
		/// </summary>
		void	button3_Click(object sender, EventArgs e)
		{
			int idx = GroupList.SelectedIndex;
			// Index 0 is already at the top.
			if (idx < 1)
			{
				return;
			}
			
			shared.NewPart(false, false);
			
			PrepBase pb = shared.EditedPart.Part.OperationsGet(idx);
			shared.EditedPart.Part.OperationsRemoveAt(idx);
			shared.EditedPart.Part.OperationsInsert(0, pb);
			
			shared.SelectedGroup = 0;
			
			UpdateList();
		}
		
		/// <summary>
		/// Moves the selected operation to the end of the list.
		/// </summary>
		void	button9_Click(object sender, EventArgs e)
		{
			int idx = GroupList.SelectedIndex;
			if (idx < 0)
			{
				return;
			}
			if (idx >= GroupList.Items.Count - 1)
			{
				return;
			}
			
			shared.NewPart(false, false);
			
			PrepBase pb = shared.EditedPart.Part.OperationsGet(idx);
			shared.EditedPart.Part.OperationsRemoveAt(idx);
			shared.EditedPart.Part.OperationsAdd(pb);
			
			// The move leaves the count unchanged, so Count - 1 is the moved item's new index.
			shared.SelectedGroup = GroupList.Items.Count - 1;
			
			UpdateList();
		}
		
		void	EditPartForm_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			
		}
		
		void	Overcut_Validated(object sender, EventArgs e)
		{
			if (updatinglead) { return; }
			
			UpdateLead();
		}
		
		void	SelectLeadBtn_Click(object sender, EventArgs e)
		{
			if (shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) is PrepCut)
			{
				PrepCut pc = shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) as PrepCut;

				// Before the lead dialog opens, the lead name is taken from the label, because the
				// user may have changed the name there.
				LeadForm leadform = new LeadForm(LeadType.External, mac.Type, (pc.Compensation == Compensation.ToolOnRight), 0);
				leadform.selectedlead = pc.Lead;
				leadform.selectedlead.Name = groupBox3.Text;
				leadform.addifnotexists = true;

				// A null selectedlead after OK is treated like a cancel, and the fields are left
				// as they were.
				if (leadform.ShowDialog() == DialogResult.OK && leadform.selectedlead != null)
				{
					updatinglead = true;
					groupBox3.Enabled = true;
					panel1.Enabled = true;

					Lead lead = leadform.selectedlead;

					groupBox3.Text = lead.Name;

					piercingCombo1.SelectedPiercingType = lead.Piercing;

					LeadinAngle.Value = lead.InAngle;
					LeadinRadius.Value = lead.InRadius;
					LeadinLength.Value = lead.InLength;
					LeadoutAngle.Value = lead.OutAngle;
					LeadoutRadius.Value = lead.OutRadius;
					LeadoutLength.Value = lead.OutLength;
					// The overcut is taken from the lead as a length. UpdateLead then turns it
					// into the stored ratio.
					Overcut.Value = lead.Overcut;

					// UpdateLead runs here even though updatinglead is true, because the guard is
					// only checked by the event handlers.
					UpdateLead();
					
					updatinglead = false;
				}
			}
		}
		
		void	MoveLeadBtn_Click(object sender, EventArgs e)
		{
			Action = UserAction.MoveLead;
			Visible = false;
		}
		
		/// <summary>
		/// Mirrors the lead-in and lead-out. An arc lead has its radius negated. A straight lead,
		/// with a radius of 0, has its angle negated.
		/// </summary>
		void	button4_Click(object sender, EventArgs e)
		{
			if (LeadinRadius.Value != 0)
			{
				LeadinRadius.Value = -LeadinRadius.Value;
			}
			else
			{
				LeadinAngle.Value = -LeadinAngle.Value;
			}
			
			if (LeadoutRadius.Value != 0)
			{
				LeadoutRadius.Value = -LeadoutRadius.Value;
			}
			else
			{
				LeadoutAngle.Value = -LeadoutAngle.Value;
			}
			
			// All four mirrored fields are written back in one UpdateLead call.
			UpdateLead();
		}
		
		void	ShowArrows_CheckedChanged(object sender, EventArgs e)
		{
			// Only the display changes here. The part is untouched, so NewPart is not called.
			shared.ShowArrows = ShowArrows.Checked;
			
			CoreAPI.Redraw();
		}
		
		void	DeltaToolDiam_Validated(object sender, EventArgs e)
		{
			// A PrepCut4 delta is applied at once. The PrepCut path through UpdateLead is skipped
			// while the fields are being filled.
			UpdateDeltaKerfPC4();

			if (updatinglead) { return; }
			
			UpdateLead();
		}
		
		void	GroupList_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// Only a PrepCut4 shows its engagement range on double-click; other types ignore it.
			if (shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) is PrepCut4)
			{
				PrepCut4 pc = shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) as PrepCut4;
				MessageBox.Show(LTF.Engagement + quid.NxuTxJu4IiSjZ7Nxag7l() + Format.DistToString(CoreAPI.CurrentDrawing, pc.MinEngagement,false,true) + quid.hpzl0WXKLfqkjDuVB22T() + Format.DistToString(CoreAPI.CurrentDrawing, pc.MaxEngagement,false,true));
			}
		}
		
		void	ToggleStart_CheckedChanged(object sender, EventArgs e)
		{
			if (updating)
			{
				return;
			}
			
			int idx = GroupList.SelectedIndex;
			if (idx < 0)
			{
				return;
			}
			
			shared.NewPart(false, false);
			
			PartInstance part = shared.EditedPart.Part;
			
			// PrepCut4 is tested before PrepCut and returns once it is set, so only one of the two
			// types is changed.
			PrepCut4 pc = part.OperationsGet(idx) as PrepCut4;
			if (pc != null)
			{
				pc.ToggleStart = ToggleStart.Checked;
                return;
			}
			
			PrepCut pc2 = part.OperationsGet(idx) as PrepCut;
			if (pc2 != null)
			{
				pc2.ToggleStart = ToggleStart.Checked;
			}
		}

		void	button6_Click(object sender, EventArgs e)
		{
			// The input box opens with the cut attribute.
			string attr = LTF.Cut;
			
			if (InputStringForm.Show(LTF.Attribute, LTF.Cut, ref attr, false, false, false))
			{
				// The attribute list is saved separated by ';' and split on ';' when loaded. A ';'
				// inside a name would split it into two entries, so it is replaced.
				attr = attr.Replace(';', ',');
				
				// A name that is already in the combo is selected rather than added a second time.
				int idx = Attributes.Items.IndexOf(attr);
				if (idx < 0)
				{
					idx = Attributes.Items.Add(attr);
				}
				
				// Selecting raises Attributes_SelectedIndexChanged, which assigns the attribute to
				// the selected operation.
				Attributes.SelectedIndex = idx;
			}
		}
		
		/// <summary>
		/// Removes the attribute from the combo only, not from any operation. The selection then
		/// moves to the next item, or to the previous one when the last was removed.
		/// </summary>
		void	button5_Click(object sender, EventArgs e)
		{
			int idx = Attributes.SelectedIndex;
			if (idx >= 0)
			{
				Attributes.Items.RemoveAt(idx);
				// Example: removing index 2 of 3 leaves 2 items, so the selection moves to 1.
				// Removing the only item leaves nothing selected.
				if (idx >= Attributes.Items.Count)
				{
					idx--;
				}
				if (idx >= 0)
				{
					Attributes.SelectedIndex = idx;
				}
			}
		}
		
		void	Attributes_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (updating)
			{
				return;
			}
			
			int idx = GroupList.SelectedIndex;
			if (idx < 0)
			{
				return;
			}
			
			shared.modified = false;

			shared.NewPart(false, false);
			
			for (int i = 0; i < shared.EditedPart.Part.OperationsCount; i++)
			{
				shared.EditedPart.Part.OperationsSet(i, shared.EditedPart.Part.OperationsGet(i).Copy());
			}
			
			shared.EditedPart.Part.OperationsGet(idx).Attribute = Attributes.Text;
			
			// Refresh repaints the owner-drawn rows, whose text includes the attribute.
			GroupList.Refresh();
		}
		
		void	GroupList_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				// The Delete key erases the selected operation just as BtnErase does.
				BtnErase_Click(this, e);	
			}
		}
		
		
		void	button12_Click(object sender, EventArgs e)
		{
			LoopRadius = LoopMinRadius.Value;
			
			Action = EditPartForm.UserAction.ToggleLoops;
			Visible = false;
		}
		
		/// <summary>
		/// Wired only to LoopsOff.
		/// </summary>
		void	radioButton3_CheckedChanged(object sender, EventArgs e)
		{
			if (updatinglead) { return; }
			
			UpdateLoops();
		}
		
		void	ByMachine_CheckedChanged(object sender, EventArgs e)
		{
			// Tilt is set before the guard so that the shown value follows the checkbox even while
			// the fields are being filled.
			Tilt.Enabled = !ByMachine.Checked;
			Tilt.Value = ByMachine.Checked ? mac.HeadMaxTilt : tiltval;
			
			if (updatinglead) { return; }
			
			UpdateLoops();
		}
		
		void	button7_Click(object sender, EventArgs e)
		{
			PrepCut pc = shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) as PrepCut;
			
			if (pc == null) { return; }
			
			// While ByMachine is checked, the stored tilt is the user's value, not the machine
			// maximum shown in the box.
			double t = ByMachine.Checked ? tiltval : Tilt.Value;
			
			// Per-corner overrides are cleared because the new settings replace them.
			pc.OverrideLoopInfo.Clear();
			
			// UseRules is the case in which both LoopsOff and AllCorners are false.
			pc.BevelLoops = new Bev5xV2.BevelLoopSettings(LoopsOff.Checked, AllCorners.Checked, t, ByMachine.Checked, TurnAngle.Value, LoopMinRadius.Value);
			
			pc.InvalidateCache();
			shared.EditedPart.Part.Uncache();
			
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}
		
		void	button8_Click(object sender, EventArgs e)
		{
			if (!(shared.EditedPart.Part.OperationsGet(shared.SelectedGroup) is PrepCut))
			{
				return;
			}

			// Tool setup is only offered when the machine has more than one tool, or the part
			// already uses a tool beyond the first.
			if (mac.ToolQuantity > 1 || shared.EditedPart.Tools.LastTool > 0)
			{
				Action = EditPartForm.UserAction.ToolSetup;
				Visible = false;
			}
		}
		
		void	Tilt_Validated(object sender, EventArgs e)
		{
			if (updatinglead) { return; }
			
			// A typed tilt becomes the user's value only when ByMachine is off; while ByMachine is
			// on, the box is disabled.
			if (!ByMachine.Checked)
			{
				tiltval = Tilt.Value;
			}
			
			UpdateLoops();
		}
		
		void	UpdateLoops()
		{
		}
		
		void	TurnAngle_Validated(object sender, EventArgs e)
		{
			if (updatinglead) { return; }
			
			UpdateLoops();
		}
		
		void	LoopMinRadius_Validated(object sender, EventArgs e)
		{
			if (updatinglead) { return; }
			
			UpdateLoops();
		}
		
		void	button11_Click(object sender, EventArgs e)
		{
			Action = UserAction.PickLead;
			Visible = false;
		}
		
		void	UseQuality_CheckedChanged(object sender, EventArgs e)
		{
			// A QualityOverride of Quality.None means the part's quality is used.
			label3.Text = (!UseQuality.Checked) ? (label3.Text = LTF.Part) : LTF.Cut;
			
			// The quality combo is usable only while an override is chosen.
			qualityCombo1.Enabled = UseQuality.Checked;
			
			UpdateQuality();
		}
		
		void	UpdateQuality()
		{
			int idx = GroupList.SelectedIndex;
			if (idx < 0)
			{
				return;
			}
			
			shared.modified = false;
			
			shared.NewPart(false, true);
			
			PrepCut pc = shared.EditedPart.Part.OperationsGet(idx) as PrepCut;
			// An operation that is not a PrepCut is left unchanged after NewPart.
			if (pc == null) { return; }
			pc.QualityOverride = UseQuality.Checked ? qualityCombo1.SelectedQuality : Quality.None;
			
			pc.InvalidateCache();
			shared.EditedPart.Part.Uncache();
			
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}
		
		void	qualityCombo1_SelectedQualityChanged(object sender, EventArgs e)
		{
			UpdateQuality();
		}
		
		void	Standoff_Validated(object sender, EventArgs e)
		{
			int idx = GroupList.SelectedIndex;
			if (idx < 0)
			{
				return;
			}
			
			shared.modified = false;
			
			shared.NewPart(false, true);

			PrepCut pc = shared.EditedPart.Part.OperationsGet(idx) as PrepCut;
			pc.Standoff = Standoff.Value;
			
			pc.InvalidateCache();
			shared.EditedPart.Part.Uncache();
			
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}
		
		void	SpeedByThickness_CheckedChanged(object sender, EventArgs e)
		{
			// Both radio buttons call this. The one being cleared and the one being checked each
			// raise it, and each run stores SpeedByThickness.Checked.
			int idx = GroupList.SelectedIndex;
			if (idx < 0)
			{
				return;
			}
			
			shared.modified = false;
			
			shared.NewPart(false, true);

			PrepCut pc = shared.EditedPart.Part.OperationsGet(idx) as PrepCut;
			pc.SpeedByThickness = SpeedByThickness.Checked;
			
			pc.InvalidateCache();
			shared.EditedPart.Part.Uncache();
			
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}
		
		void	TiltedPiercing_CheckedChanged(object sender, EventArgs e)
		{
			if (updatinglead) { return; }
			
			UpdateLead();
		}
		
		void	button13_Click(object sender, EventArgs e)
		{
			Action = UserAction.CloneLead;
			Visible = false;
		}
		
		protected override void Dispose(bool disposing)
		{
			// components holds toolTip1 and toolTip2.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Builds the controls, loads their text and placement from the form's resources, and wires
		/// the event handlers above. Layout is suspended while this runs and resumed at the end.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditPartForm));
			this.BtnClose = new System.Windows.Forms.Button();
			this.GroupList = new System.Windows.Forms.ListBox();
			this.BtnRapid = new System.Windows.Forms.Button();
			this.BtnUp = new System.Windows.Forms.Button();
			this.BtnDown = new System.Windows.Forms.Button();
			this.BtnErase = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.LeadoutAngle = new DALVEREX.DORROTRA.UniEdit();
			this.LeadoutRadius = new DALVEREX.DORROTRA.UniEdit();
			this.LeadoutLength = new DALVEREX.DORROTRA.UniEdit();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.LeadinAngle = new DALVEREX.DORROTRA.UniEdit();
			this.LeadinRadius = new DALVEREX.DORROTRA.UniEdit();
			this.LeadinLength = new DALVEREX.DORROTRA.UniEdit();
			this.button4 = new System.Windows.Forms.Button();
			this.MoveLeadBtn = new System.Windows.Forms.Button();
			this.SelectLeadBtn = new System.Windows.Forms.Button();
			this.comboSort = new System.Windows.Forms.ComboBox();
			this.button1 = new System.Windows.Forms.Button();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.button10 = new System.Windows.Forms.Button();
			this.ZeroY = new DALVEREX.DORROTRA.UniEdit();
			this.ZeroX = new DALVEREX.DORROTRA.UniEdit();
			this.BtnStop = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.ShowArrows = new System.Windows.Forms.CheckBox();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.UseQuality = new System.Windows.Forms.CheckBox();
			this.qualityCombo1 = new QualityCombo();
			this.label3 = new System.Windows.Forms.Label();
			this.button2 = new System.Windows.Forms.Button();
			this.button9 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.ToggleStart = new System.Windows.Forms.CheckBox();
			this.button5 = new System.Windows.Forms.Button();
			this.button6 = new System.Windows.Forms.Button();
			this.Attributes = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.Engagement = new System.Windows.Forms.GroupBox();
			this.SpeedByEdgeLength = new System.Windows.Forms.RadioButton();
			this.SpeedByThickness = new System.Windows.Forms.RadioButton();
			this.Standoff = new DALVEREX.DORROTRA.UniEdit();
			this.button8 = new System.Windows.Forms.Button();
			this.DeltaToolDiam = new DALVEREX.DORROTRA.UniEdit();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.panel1 = new System.Windows.Forms.Panel();
			this.button13 = new System.Windows.Forms.Button();
			this.TiltedPiercing = new System.Windows.Forms.CheckBox();
			this.button11 = new System.Windows.Forms.Button();
			this.groupBox3 = new System.Windows.Forms.Label();
			this.piercingCombo1 = new PiercingCombo();
			this.LeadGap = new DALVEREX.DORROTRA.UniLabel();
			this.Overcut = new DALVEREX.DORROTRA.UniEdit();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.panel2 = new System.Windows.Forms.Panel();
			this.groupBox7 = new System.Windows.Forms.GroupBox();
			this.Tilt = new DALVEREX.DORROTRA.UniEdit();
			this.ByMachine = new System.Windows.Forms.CheckBox();
			this.TurnAngle = new DALVEREX.DORROTRA.UniEdit();
			this.LoopMinRadius = new DALVEREX.DORROTRA.UniEdit();
			this.button12 = new System.Windows.Forms.Button();
			this.LoopsOff = new System.Windows.Forms.RadioButton();
			this.AllCorners = new System.Windows.Forms.RadioButton();
			this.button7 = new System.Windows.Forms.Button();
			this.UseRules = new System.Windows.Forms.RadioButton();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.groupBox6.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.Engagement.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.panel2.SuspendLayout();
			this.groupBox7.SuspendLayout();
			this.SuspendLayout();
			
			resources.ApplyResources(this.BtnClose, "BtnClose");
			this.BtnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.BtnClose.Name = "BtnClose";
			this.BtnClose.UseVisualStyleBackColor = true;
			this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
			
			resources.ApplyResources(this.GroupList, "GroupList");
			this.GroupList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.GroupList.FormattingEnabled = true;
			this.GroupList.Name = "GroupList";
			this.GroupList.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.GroupList_DrawItem);
			this.GroupList.SelectedIndexChanged += new System.EventHandler(this.GroupList_SelectedIndexChanged);
			this.GroupList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GroupList_KeyDown);
			this.GroupList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.GroupList_MouseDoubleClick);
			
			resources.ApplyResources(this.BtnRapid, "BtnRapid");
			this.BtnRapid.Name = "BtnRapid";
			this.BtnRapid.Click += new System.EventHandler(this.BtnRapid_Click);
			
			resources.ApplyResources(this.BtnUp, "BtnUp");
			this.BtnUp.Image = DALVEREX.DORROTRA.StdBtnIcons.Up1;
			this.BtnUp.Name = "BtnUp";
			this.BtnUp.UseVisualStyleBackColor = true;
			this.BtnUp.Click += new System.EventHandler(this.BtnUp_Click);
			
			resources.ApplyResources(this.BtnDown, "BtnDown");
			this.BtnDown.Image = DALVEREX.DORROTRA.StdBtnIcons.Down1;
			this.BtnDown.Name = "BtnDown";
			this.BtnDown.UseVisualStyleBackColor = true;
			this.BtnDown.Click += new System.EventHandler(this.BtnDown_Click);
			
			resources.ApplyResources(this.BtnErase, "BtnErase");
			this.BtnErase.Image = DALVEREX.DORROTRA.StdBtnIcons.remove1;
			this.BtnErase.Name = "BtnErase";
			this.BtnErase.UseVisualStyleBackColor = true;
			this.BtnErase.Click += new System.EventHandler(this.BtnErase_Click);
			
			this.groupBox2.Controls.Add(this.LeadoutAngle);
			this.groupBox2.Controls.Add(this.LeadoutRadius);
			this.groupBox2.Controls.Add(this.LeadoutLength);
			this.groupBox2.ForeColor = System.Drawing.Color.FromArgb(192, 0, 192);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			
			this.LeadoutAngle.DecimalMode = DALVEREX.DORROTRA.DecimalMode.AngularUnits;
			this.LeadoutAngle.DefaultColor = System.Drawing.Color.Blue;
			this.LeadoutAngle.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultAngularUnits;
			this.LeadoutAngle.EditValue = 0d;
			this.LeadoutAngle.FixedDecimals = true;
			resources.ApplyResources(this.LeadoutAngle, "LeadoutAngle");
			this.LeadoutAngle.Name = "LeadoutAngle";
			this.LeadoutAngle.TextBackColor = System.Drawing.SystemColors.Window;
			this.LeadoutAngle.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.LeadoutAngle.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
			this.LeadoutAngle.Validated += new System.EventHandler(this.LeadinLength_Validated);
			
			this.LeadoutRadius.DefaultColor = System.Drawing.Color.Blue;
			this.LeadoutRadius.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.LeadoutRadius.EditValue = 0d;
			this.LeadoutRadius.FixedDecimals = true;
			resources.ApplyResources(this.LeadoutRadius, "LeadoutRadius");
			this.LeadoutRadius.Name = "LeadoutRadius";
			this.LeadoutRadius.TextBackColor = System.Drawing.SystemColors.Window;
			this.LeadoutRadius.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.LeadoutRadius.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.LeadoutRadius.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.LeadoutRadius.Validated += new System.EventHandler(this.LeadinLength_Validated);
			
			this.LeadoutLength.DefaultColor = System.Drawing.Color.Blue;
			this.LeadoutLength.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.LeadoutLength.EditValue = 0d;
			this.LeadoutLength.FixedDecimals = true;
			resources.ApplyResources(this.LeadoutLength, "LeadoutLength");
			this.LeadoutLength.MinValue = 0d;
			this.LeadoutLength.MinValueEnabled = true;
			this.LeadoutLength.Name = "LeadoutLength";
			this.LeadoutLength.TextBackColor = System.Drawing.SystemColors.Window;
			this.LeadoutLength.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.LeadoutLength.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.LeadoutLength.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.LeadoutLength.Validated += new System.EventHandler(this.LeadinLength_Validated);
			
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			
			this.groupBox1.Controls.Add(this.LeadinAngle);
			this.groupBox1.Controls.Add(this.LeadinRadius);
			this.groupBox1.Controls.Add(this.LeadinLength);
			this.groupBox1.ForeColor = System.Drawing.Color.FromArgb(0, 192, 0);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			
			this.LeadinAngle.DecimalMode = DALVEREX.DORROTRA.DecimalMode.AngularUnits;
			this.LeadinAngle.DefaultColor = System.Drawing.Color.Blue;
			this.LeadinAngle.EditUnit = DALVEREX.DORROTRA.UnitType.DefaultAngularUnits;
			this.LeadinAngle.EditValue = 0d;
			this.LeadinAngle.FixedDecimals = true;
			resources.ApplyResources(this.LeadinAngle, "LeadinAngle");
			this.LeadinAngle.Name = "LeadinAngle";
			this.LeadinAngle.TextBackColor = System.Drawing.SystemColors.Window;
			this.LeadinAngle.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.LeadinAngle.ValueUnit = DALVEREX.DORROTRA.UnitType.RadiansCCW;
			this.LeadinAngle.Validated += new System.EventHandler(this.LeadinLength_Validated);
			
			this.LeadinRadius.DefaultColor = System.Drawing.Color.Blue;
			this.LeadinRadius.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.LeadinRadius.EditValue = 0d;
			this.LeadinRadius.FixedDecimals = true;
			resources.ApplyResources(this.LeadinRadius, "LeadinRadius");
			this.LeadinRadius.Name = "LeadinRadius";
			this.LeadinRadius.TextBackColor = System.Drawing.SystemColors.Window;
			this.LeadinRadius.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.LeadinRadius.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.LeadinRadius.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.LeadinRadius.Validated += new System.EventHandler(this.LeadinLength_Validated);
			
			this.LeadinLength.DefaultColor = System.Drawing.Color.Blue;
			this.LeadinLength.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.LeadinLength.EditValue = 0d;
			this.LeadinLength.FixedDecimals = true;
			resources.ApplyResources(this.LeadinLength, "LeadinLength");
			this.LeadinLength.MinValue = 0d;
			this.LeadinLength.MinValueEnabled = true;
			this.LeadinLength.Name = "LeadinLength";
			this.LeadinLength.TextBackColor = System.Drawing.SystemColors.Window;
			this.LeadinLength.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.LeadinLength.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.LeadinLength.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.LeadinLength.Validated += new System.EventHandler(this.LeadinLength_Validated);
			
			resources.ApplyResources(this.button4, "button4");
			this.button4.Name = "button4";
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new System.EventHandler(this.button4_Click);
			
			resources.ApplyResources(this.MoveLeadBtn, "MoveLeadBtn");
			this.MoveLeadBtn.Name = "MoveLeadBtn";
			this.MoveLeadBtn.UseVisualStyleBackColor = true;
			this.MoveLeadBtn.Click += new System.EventHandler(this.MoveLeadBtn_Click);
			
			resources.ApplyResources(this.SelectLeadBtn, "SelectLeadBtn");
			this.SelectLeadBtn.Name = "SelectLeadBtn";
			this.SelectLeadBtn.UseVisualStyleBackColor = true;
			this.SelectLeadBtn.Click += new System.EventHandler(this.SelectLeadBtn_Click);
			
			this.comboSort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboSort.FormattingEnabled = true;
			this.comboSort.Items.AddRange(new object[] {
				resources.GetString("comboSort.Items"),
				resources.GetString("comboSort.Items1"),
				resources.GetString("comboSort.Items2"),
				resources.GetString("comboSort.Items3"),
				resources.GetString("comboSort.Items4")});
			resources.ApplyResources(this.comboSort, "comboSort");
			this.comboSort.Name = "comboSort";
			
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			
			this.groupBox4.Controls.Add(this.button10);
			this.groupBox4.Controls.Add(this.ZeroY);
			this.groupBox4.Controls.Add(this.ZeroX);
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			
			resources.ApplyResources(this.button10, "button10");
			this.button10.Name = "button10";
			this.button10.UseVisualStyleBackColor = true;
			this.button10.Click += new System.EventHandler(this.button10_Click);
			
			this.ZeroY.DefaultColor = System.Drawing.Color.Blue;
			this.ZeroY.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.ZeroY.EditValue = 0d;
			this.ZeroY.FixedDecimals = true;
			resources.ApplyResources(this.ZeroY, "ZeroY");
			this.ZeroY.Name = "ZeroY";
			this.ZeroY.ReadOnly = true;
			this.ZeroY.TextBackColor = System.Drawing.SystemColors.Window;
			this.ZeroY.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.ZeroY.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			
			this.ZeroX.DefaultColor = System.Drawing.Color.Blue;
			this.ZeroX.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.ZeroX.EditValue = 0d;
			this.ZeroX.FixedDecimals = true;
			resources.ApplyResources(this.ZeroX, "ZeroX");
			this.ZeroX.Name = "ZeroX";
			this.ZeroX.ReadOnly = true;
			this.ZeroX.TextBackColor = System.Drawing.SystemColors.Window;
			this.ZeroX.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.ZeroX.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			
			resources.ApplyResources(this.BtnStop, "BtnStop");
			this.BtnStop.Image = DALVEREX.DORROTRA.StdBtnIcons.Stop1;
			this.BtnStop.Name = "BtnStop";
			this.toolTip1.SetToolTip(this.BtnStop, resources.GetString("BtnStop.ToolTip"));
			this.BtnStop.UseVisualStyleBackColor = true;
			this.BtnStop.Click += new System.EventHandler(this.BtnStop_Click);
			
			this.toolTip1.Popup += new System.Windows.Forms.PopupEventHandler(this.toolTip1_Popup);
			
			resources.ApplyResources(this.ShowArrows, "ShowArrows");
			this.ShowArrows.Checked = true;
			this.ShowArrows.CheckState = System.Windows.Forms.CheckState.Checked;
			this.ShowArrows.Name = "ShowArrows";
			this.toolTip1.SetToolTip(this.ShowArrows, resources.GetString("ShowArrows.ToolTip"));
			this.toolTip2.SetToolTip(this.ShowArrows, resources.GetString("ShowArrows.ToolTip1"));
			this.ShowArrows.UseVisualStyleBackColor = true;
			this.ShowArrows.CheckedChanged += new System.EventHandler(this.ShowArrows_CheckedChanged);
			
			this.groupBox5.Controls.Add(this.UseQuality);
			this.groupBox5.Controls.Add(this.qualityCombo1);
			this.groupBox5.Controls.Add(this.label3);
			resources.ApplyResources(this.groupBox5, "groupBox5");
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.TabStop = false;
			
			resources.ApplyResources(this.UseQuality, "UseQuality");
			this.UseQuality.Name = "UseQuality";
			this.UseQuality.UseVisualStyleBackColor = true;
			this.UseQuality.CheckedChanged += new System.EventHandler(this.UseQuality_CheckedChanged);
			
			resources.ApplyResources(this.qualityCombo1, "qualityCombo1");
			this.qualityCombo1.Name = "qualityCombo1";
			this.qualityCombo1.SelectedQuality = Quality.Medium;
			this.qualityCombo1.SelectedQualityChanged += new QualityCombo.SelectedQualityChangedHandler(this.qualityCombo1_SelectedQualityChanged);
			
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			
			resources.ApplyResources(this.button2, "button2");
			this.button2.Name = "button2";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			
			resources.ApplyResources(this.button9, "button9");
			this.button9.Image = DALVEREX.DORROTRA.StdBtnIcons.DownDown;
			this.button9.Name = "button9";
			this.button9.UseVisualStyleBackColor = true;
			this.button9.Click += new System.EventHandler(this.button9_Click);
			
			resources.ApplyResources(this.button3, "button3");
			this.button3.Image = DALVEREX.DORROTRA.StdBtnIcons.UpUp;
			this.button3.Name = "button3";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			
			this.groupBox6.Controls.Add(this.comboSort);
			this.groupBox6.Controls.Add(this.button1);
			resources.ApplyResources(this.groupBox6, "groupBox6");
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.TabStop = false;
			
			resources.ApplyResources(this.ToggleStart, "ToggleStart");
			this.ToggleStart.Name = "ToggleStart";
			this.ToggleStart.UseVisualStyleBackColor = true;
			this.ToggleStart.CheckedChanged += new System.EventHandler(this.ToggleStart_CheckedChanged);
			
			resources.ApplyResources(this.button5, "button5");
			this.button5.Name = "button5";
			this.button5.UseVisualStyleBackColor = true;
			this.button5.Click += new System.EventHandler(this.button5_Click);
			
			resources.ApplyResources(this.button6, "button6");
			this.button6.Name = "button6";
			this.button6.UseVisualStyleBackColor = true;
			this.button6.Click += new System.EventHandler(this.button6_Click);
			
			this.Attributes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Attributes.FormattingEnabled = true;
			resources.ApplyResources(this.Attributes, "Attributes");
			this.Attributes.Name = "Attributes";
			this.Attributes.SelectedIndexChanged += new System.EventHandler(this.Attributes_SelectedIndexChanged);
			
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			
			this.tabPage1.Controls.Add(this.Engagement);
			this.tabPage1.Controls.Add(this.Standoff);
			this.tabPage1.Controls.Add(this.button2);
			this.tabPage1.Controls.Add(this.button8);
			this.tabPage1.Controls.Add(this.groupBox4);
			this.tabPage1.Controls.Add(this.button5);
			this.tabPage1.Controls.Add(this.groupBox6);
			this.tabPage1.Controls.Add(this.DeltaToolDiam);
			this.tabPage1.Controls.Add(this.button6);
			this.tabPage1.Controls.Add(this.Attributes);
			this.tabPage1.Controls.Add(this.groupBox5);
			this.tabPage1.Controls.Add(this.BtnRapid);
			this.tabPage1.Controls.Add(this.label2);
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			
			this.Engagement.Controls.Add(this.SpeedByEdgeLength);
			this.Engagement.Controls.Add(this.SpeedByThickness);
			resources.ApplyResources(this.Engagement, "Engagement");
			this.Engagement.Name = "Engagement";
			this.Engagement.TabStop = false;
			
			resources.ApplyResources(this.SpeedByEdgeLength, "SpeedByEdgeLength");
			this.SpeedByEdgeLength.Name = "SpeedByEdgeLength";
			this.SpeedByEdgeLength.TabStop = true;
			this.SpeedByEdgeLength.UseVisualStyleBackColor = true;
			this.SpeedByEdgeLength.CheckedChanged += new System.EventHandler(this.SpeedByThickness_CheckedChanged);
			
			resources.ApplyResources(this.SpeedByThickness, "SpeedByThickness");
			this.SpeedByThickness.Name = "SpeedByThickness";
			this.SpeedByThickness.TabStop = true;
			this.SpeedByThickness.UseVisualStyleBackColor = true;
			this.SpeedByThickness.CheckedChanged += new System.EventHandler(this.SpeedByThickness_CheckedChanged);
			
			this.Standoff.DefaultColor = System.Drawing.Color.Blue;
			this.Standoff.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Standoff.EditValue = 0d;
			this.Standoff.FixedDecimals = true;
			resources.ApplyResources(this.Standoff, "Standoff");
			this.Standoff.Name = "Standoff";
			this.Standoff.TextBackColor = System.Drawing.SystemColors.Window;
			this.Standoff.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.Standoff.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.Standoff.Validated += new System.EventHandler(this.Standoff_Validated);
			
			resources.ApplyResources(this.button8, "button8");
			this.button8.Name = "button8";
			this.button8.UseVisualStyleBackColor = true;
			this.button8.Click += new System.EventHandler(this.button8_Click);
			
			this.DeltaToolDiam.DefaultColor = System.Drawing.Color.Blue;
			this.DeltaToolDiam.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.DeltaToolDiam.EditValue = 0d;
			this.DeltaToolDiam.FixedDecimals = true;
			resources.ApplyResources(this.DeltaToolDiam, "DeltaToolDiam");
			this.DeltaToolDiam.Name = "DeltaToolDiam";
			this.DeltaToolDiam.TextBackColor = System.Drawing.SystemColors.Window;
			this.DeltaToolDiam.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.DeltaToolDiam.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.DeltaToolDiam.Validated += new System.EventHandler(this.DeltaToolDiam_Validated);
			
			this.tabPage2.Controls.Add(this.panel1);
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			
			this.panel1.Controls.Add(this.button13);
			this.panel1.Controls.Add(this.TiltedPiercing);
			this.panel1.Controls.Add(this.button11);
			this.panel1.Controls.Add(this.groupBox3);
			this.panel1.Controls.Add(this.piercingCombo1);
			this.panel1.Controls.Add(this.LeadGap);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.button4);
			this.panel1.Controls.Add(this.Overcut);
			this.panel1.Controls.Add(this.groupBox1);
			this.panel1.Controls.Add(this.SelectLeadBtn);
			this.panel1.Controls.Add(this.MoveLeadBtn);
			this.panel1.Controls.Add(this.groupBox2);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			
			resources.ApplyResources(this.button13, "button13");
			this.button13.Name = "button13";
			this.button13.UseVisualStyleBackColor = true;
			this.button13.Click += new System.EventHandler(this.button13_Click);
			
			resources.ApplyResources(this.TiltedPiercing, "TiltedPiercing");
			this.TiltedPiercing.Name = "TiltedPiercing";
			this.TiltedPiercing.UseVisualStyleBackColor = true;
			this.TiltedPiercing.CheckedChanged += new System.EventHandler(this.TiltedPiercing_CheckedChanged);
			
			resources.ApplyResources(this.button11, "button11");
			this.button11.Name = "button11";
			this.button11.UseVisualStyleBackColor = true;
			this.button11.Click += new System.EventHandler(this.button11_Click);
			
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Name = "groupBox3";
			
			resources.ApplyResources(this.piercingCombo1, "piercingCombo1");
			this.piercingCombo1.Name = "piercingCombo1";
			this.piercingCombo1.SelectedPiercingType = PiercingType.Direct;
			this.piercingCombo1.SelectedIndexChanged += new System.EventHandler<System.EventArgs>(this.LeadinLength_Validated);
			
			resources.ApplyResources(this.LeadGap, "LeadGap");
			this.LeadGap.DecimalPlaces = 2;
			this.LeadGap.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.LeadGap.EditValue = 0d;
			this.LeadGap.Name = "LeadGap";
			this.LeadGap.USDecimalPlaces = 3;
			this.LeadGap.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.LeadGap.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			
			this.Overcut.DefaultColor = System.Drawing.Color.Blue;
			this.Overcut.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Overcut.EditValue = 0d;
			this.Overcut.FixedDecimals = true;
			resources.ApplyResources(this.Overcut, "Overcut");
			this.Overcut.Name = "Overcut";
			this.Overcut.TextBackColor = System.Drawing.SystemColors.Window;
			this.Overcut.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.Overcut.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.Overcut.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Overcut.Validated += new System.EventHandler(this.Overcut_Validated);
			
			this.tabPage3.Controls.Add(this.panel2);
			resources.ApplyResources(this.tabPage3, "tabPage3");
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.UseVisualStyleBackColor = true;
			
			this.panel2.Controls.Add(this.groupBox7);
			this.panel2.Controls.Add(this.LoopMinRadius);
			this.panel2.Controls.Add(this.button12);
			this.panel2.Controls.Add(this.LoopsOff);
			this.panel2.Controls.Add(this.AllCorners);
			this.panel2.Controls.Add(this.button7);
			this.panel2.Controls.Add(this.UseRules);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			
			this.groupBox7.Controls.Add(this.Tilt);
			this.groupBox7.Controls.Add(this.ByMachine);
			this.groupBox7.Controls.Add(this.TurnAngle);
			resources.ApplyResources(this.groupBox7, "groupBox7");
			this.groupBox7.Name = "groupBox7";
			this.groupBox7.TabStop = false;
			
			this.Tilt.DefaultColor = System.Drawing.Color.Blue;
			this.Tilt.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
			this.Tilt.EditValue = 0d;
			resources.ApplyResources(this.Tilt, "Tilt");
			this.Tilt.MaxValue = 180d;
			this.Tilt.MaxValueEnabled = true;
			this.Tilt.MinValue = 0d;
			this.Tilt.MinValueEnabled = true;
			this.Tilt.Name = "Tilt";
			this.Tilt.TextBackColor = System.Drawing.SystemColors.Window;
			this.Tilt.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.Tilt.Validated += new System.EventHandler(this.Tilt_Validated);
			
			resources.ApplyResources(this.ByMachine, "ByMachine");
			this.ByMachine.Name = "ByMachine";
			this.ByMachine.UseVisualStyleBackColor = true;
			this.ByMachine.CheckedChanged += new System.EventHandler(this.ByMachine_CheckedChanged);
			
			this.TurnAngle.DefaultColor = System.Drawing.Color.Blue;
			this.TurnAngle.EditUnit = DALVEREX.DORROTRA.UnitType.DegreesCCW;
			this.TurnAngle.EditValue = 0d;
			resources.ApplyResources(this.TurnAngle, "TurnAngle");
			this.TurnAngle.MaxValue = 180d;
			this.TurnAngle.MaxValueEnabled = true;
			this.TurnAngle.MinValue = 0d;
			this.TurnAngle.MinValueEnabled = true;
			this.TurnAngle.Name = "TurnAngle";
			this.TurnAngle.TextBackColor = System.Drawing.SystemColors.Window;
			this.TurnAngle.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.TurnAngle.Validated += new System.EventHandler(this.TurnAngle_Validated);
			
			this.LoopMinRadius.DecimalPlaces = 2;
			this.LoopMinRadius.DefaultColor = System.Drawing.Color.Blue;
			this.LoopMinRadius.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.LoopMinRadius.EditValue = 0d;
			resources.ApplyResources(this.LoopMinRadius, "LoopMinRadius");
			this.LoopMinRadius.MaxValue = 180d;
			this.LoopMinRadius.MaxValueEnabled = true;
			this.LoopMinRadius.MinValue = 0d;
			this.LoopMinRadius.MinValueEnabled = true;
			this.LoopMinRadius.Name = "LoopMinRadius";
			this.LoopMinRadius.TextBackColor = System.Drawing.SystemColors.Window;
			this.LoopMinRadius.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.LoopMinRadius.USDecimalPlaces = 3;
			this.LoopMinRadius.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.LoopMinRadius.Validated += new System.EventHandler(this.LoopMinRadius_Validated);
			
			resources.ApplyResources(this.button12, "button12");
			this.button12.Name = "button12";
			this.button12.UseVisualStyleBackColor = true;
			this.button12.Click += new System.EventHandler(this.button12_Click);
			
			resources.ApplyResources(this.LoopsOff, "LoopsOff");
			this.LoopsOff.Name = "LoopsOff";
			this.LoopsOff.TabStop = true;
			this.LoopsOff.UseVisualStyleBackColor = true;
			this.LoopsOff.CheckedChanged += new System.EventHandler(this.radioButton3_CheckedChanged);
			
			resources.ApplyResources(this.AllCorners, "AllCorners");
			this.AllCorners.Name = "AllCorners";
			this.AllCorners.TabStop = true;
			this.AllCorners.UseVisualStyleBackColor = true;
			
			resources.ApplyResources(this.button7, "button7");
			this.button7.Name = "button7";
			this.button7.UseVisualStyleBackColor = true;
			this.button7.Click += new System.EventHandler(this.button7_Click);
			
			resources.ApplyResources(this.UseRules, "UseRules");
			this.UseRules.Name = "UseRules";
			this.UseRules.TabStop = true;
			this.UseRules.UseVisualStyleBackColor = true;
			
			this.AcceptButton = this.BtnClose;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.ShowArrows);
			this.Controls.Add(this.button9);
			this.Controls.Add(this.BtnStop);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.ToggleStart);
			this.Controls.Add(this.BtnErase);
			this.Controls.Add(this.BtnDown);
			this.Controls.Add(this.BtnUp);
			this.Controls.Add(this.GroupList);
			this.Controls.Add(this.BtnClose);
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditPartForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EditPartForm_FormClosing);
			this.Load += new System.EventHandler(this.EditPartForm_Load);
			this.Shown += new System.EventHandler(this.EditPartForm_Shown);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.EditPartForm_KeyDown);
			this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.EditPartForm_MouseDoubleClick);
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.groupBox5.PerformLayout();
			this.groupBox6.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.Engagement.ResumeLayout(false);
			this.Engagement.PerformLayout();
			this.tabPage2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.tabPage3.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.groupBox7.ResumeLayout(false);
			this.groupBox7.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
