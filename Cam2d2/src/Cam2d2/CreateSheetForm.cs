/*
 * Edits one sheet entity in a modal dialog, either changing an existing sheet in place or
 * completing a new one. The constructor resolves the material and machine, loads the five user
 * label captions and the shared sheet counter from files, and renders a preview; Load then copies
 * the sheet's fields into the controls. Cost, clamp zone, size and texture handlers write to the
 * sheet at once and refresh the preview. OK copies the remaining fields and, for a new sheet,
 * splits its geometry into one sheet per region and names each one from the counter. Cancel
 * restores only the two cost fields, and closing always tries to save the counter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
	public class CreateSheetForm : Form
	{
		/// <summary>
		/// The sheet being edited. Every change is written straight into this object; no copy is
		/// made.
		/// </summary>
		public EntitySheet Sheet;
		Bitmap bitmap;
		/// <summary>
		/// Chooses between the in-place edit path and the new-sheet path in Load and in
		/// button1_Click. It is set at the end of the constructor, so it is already valid by the
		/// time Load runs.
		/// </summary>
		bool editmode;
		/// <summary>
		/// Saved in the constructor because UseCost_CheckedChanged and CostPerKg_Validated write to
		/// the sheet before OK. button2_Click puts these values back on cancel.
		/// </summary>
		public bool OldUseCost;
		public double OldCostPerKg;
		Machine2 mac = null;
		Material2 mat = null;

		/// <summary>
		/// Running number that replaces the name placeholder in CalcSheetName. It is read from a
		/// shared file in the constructor, can be set with IndexButton, advances once per named
		/// sheet, and is written back on closing.
		/// </summary>
		int sheetcounter = 1;
		/// <summary>
		/// Quantity stored on every sheet at OK. It follows the Quantity control through
		/// Quantity_Validated.
		/// </summary>
		public int qty = 1;
		/// <summary>
		/// Filled only on the new-sheet path of button1_Click, with the sheets made from the second
		/// and later regions of the split geometry. The list is never cleared, so a second OK would
		/// append more.
		/// </summary>
		public List<EntitySheet> ExtraSheets = new List<EntitySheet>();

		public CreateSheetForm(EntitySheet sheet,bool editmode,int quantity,Machine2 mac=null,Material2 mat=null)
		{
			InitializeComponent();

			Translator.TranslateForm(this, true);
			
			Sheet = sheet;

			// If either argument is missing, both are replaced by the pair from
			// GetMatMacOrDefault, so a caller cannot pass just one of them.
			if(mat==null || mac==null)
			{
				CamAPI.GetMatMacOrDefault(out mat, out mac);
			}

			this.mac = mac;
			this.mat = mat;


			// Each LinkLabel shows either the caption stored in the shared labels file or, by
			// default, its own key.
			Dictionary<string,string> labels = GetUserLabels();
			user1Label.Text = labels[data.i67];
			user2Label.Text = labels[data.i68];
			user3Label.Text = labels[data.i69];
			user4Label.Text = labels[data.i70];
			user5Label.Text = labels[data.i71];

			OldUseCost = sheet.UseCostPerKg;
			OldCostPerKg = sheet.CostPerKg;

			// A negative quantity keeps the control visible but disabled. In that case the
			// sheet's own quantity is what gets stored on it.
			if(quantity >= 0)
			{
				Quantity.Visible = true;
				Quantity.Value = quantity;
				this.qty = quantity;
			}
			else 
			{
				Quantity.Visible = true;
				Quantity.Enabled = false;
				this.qty = sheet.Quantity;
			}

			comboBox1.DropDown += new System.EventHandler(comboBox1_DropDown);

			// A missing file keeps the initial value 1. Unparsable content resets the counter to 1
			// as well, because TryParse writes 0 to the out parameter on failure.
			string file = CoreAPI.PathShared + data.i72;
			if(System.IO.File.Exists(file))
			{
				if(!int.TryParse(System.IO.File.ReadAllText(file),out sheetcounter))
				{
					sheetcounter = 1;
				}
			}

            CreateSheetImage(sheet);

			this.editmode = editmode;
		}


		/// <summary>
		/// Builds a label map in which each key first maps to itself, then overrides all five
		/// entries from the shared file. This happens only when the file exists and has exactly
		/// five lines. Any other count falls back entirely to the defaults, for example when a
		/// stored label holds a line break of its own.
		/// </summary>
		public static Dictionary<string, string> GetUserLabels()
		{
			Dictionary<string,string> labels = new Dictionary<string, string>();
			labels[data.i67] = data.i67;
			labels[data.i68] = data.i68;
			labels[data.i69] = data.i69;
			labels[data.i70] = data.i70;
			labels[data.i71] = data.i71;
			string file = CoreAPI.PathShared + data.i73;
			if(!System.IO.File.Exists(file))
			{
				return labels;
			}
			string[] lines = System.IO.File.ReadAllLines(file);
			if(lines.Length != 5)
			{
				return labels;
			}
			labels[data.i67] = lines[0];
			labels[data.i68] = lines[1];
			labels[data.i69] = lines[2];
			labels[data.i70] = lines[3];
			labels[data.i71] = lines[4];
			return labels;
		}

		/// <summary>
		/// Writes the five labels in a fixed key order, one per line. GetUserLabels reads them back
		/// by position, so the order here and there must match. AppendLine ends with a newline, and
		/// ReadAllLines does not turn that into a sixth, empty line.
		/// </summary>
		public static void SaveUserLabels(Dictionary<string,string> labels)
		{
			string file = CoreAPI.PathShared + data.i73;
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.AppendLine(labels[data.i67]);
			builder.AppendLine(labels[data.i68]);
			builder.AppendLine(labels[data.i69]);
			builder.AppendLine(labels[data.i70]);
			builder.AppendLine(labels[data.i71]);
			System.IO.File.WriteAllText(file,builder.ToString());
		}

		/// <summary>
		/// Ray-traces only this sheet into a bitmap the size of pictureBox1, on the gradient-top
		/// background colour. Handlers that change geometry, texture or clamp zones call
		/// Sheet.Uncache first, then this method, then CoreAPI.Redraw for the drawing view.
		/// </summary>
		void CreateSheetImage(EntitySheet sheet)
		{
			List<Entity> ents = new List<Entity>();
			ents.Add(sheet);
			DALVEREX.DORROTRA.ImageDumper2 dumper = new DALVEREX.DORROTRA.ImageDumper2();
			bitmap = dumper.CreateImage(ents,pictureBox1.Width,pictureBox1.Height,ImageDumper2.mathod.rendererdirectraytracing,DALVEREX.DORROTRA.ColorUtil.RGBToColor(DALVEREX.DORROTRA.CoreAPI.SystemVariables.RGBGradientTop),true,true) as Bitmap;
			pictureBox1.Image = bitmap;
		}

		/// <summary>
		/// Widens the drop-down list so that the longest file path fits; it never narrows it.
		/// Example: width 100, longest item measuring 140, more items than MaxDropDownItems, scroll
		/// bar 17 gives a width of 157.
		/// </summary>
		private void comboBox1_DropDown(object sender, System.EventArgs e) 
		{ 
			ComboBox senderComboBox = (ComboBox)sender; 
			int width = senderComboBox.DropDownWidth; 
			Graphics g = senderComboBox.CreateGraphics(); 
			Font font = senderComboBox.Font; 
			int vertScrollBarWidth = (senderComboBox.Items.Count > senderComboBox.MaxDropDownItems)? SystemInformation.VerticalScrollBarWidth : 0;
			int newWidth;
			foreach (string s in ((ComboBox)sender).Items)
			{ 
				newWidth = (int)g.MeasureString(s, font).Width + vertScrollBarWidth;
				if (width < newWidth)
				{ 
					width = newWidth; 
				} 
			} 
			senderComboBox.DropDownWidth = width; 
		} 



		/// <summary>
		/// Copies every sheet field into its control and sets which controls are enabled.
		/// </summary>
		private void CreateSheetForm_Load(object sender, System.EventArgs e)
		{
			UseCost.Checked = Sheet.UseCostPerKg;
			CostPerKg.Value = Sheet.CostPerKg;
			this.CostPerKg.Enabled = Sheet.UseCostPerKg;

			SheetName.Text = Sheet.Name;
			this.SheetInfo.Text = Sheet.Info;

			XSize.Value = Sheet.Extents.Width;
			YSize.Value = Sheet.Extents.Height;

			// Width and height can only be edited for rectangular sheets. ChangeSheetSize always
			// rebuilds the geometry as a rectangle.
			if( !Sheet.IsRectangular() )
			{
				XSize.Enabled = false;
				YSize.Enabled = false;
			}

			Reference.Text = Sheet.Reference;
			Storage.Text = Sheet.Storage;

			this.dateTimePicker1.Value = Sheet.Date;

			User1.Text = Sheet.User1;
			User2.Text = Sheet.User2;
			User3.Text = Sheet.User3;
			User4.Text = Sheet.User4;
			User5.Text = Sheet.User5;

			// Weight and value depend on the material (and machine) resolved in the constructor.
			Weight.Value = Sheet.Weight(mat);

			MaterialValue.Value = Sheet.GetSheetValue(mat, mac);

			this.AutomaticCalculation.Checked = Sheet.CalculateAutomatic;
			this.MaterialValue.Enabled = !AutomaticCalculation.Checked;
			this.CalculateBtn.Enabled = !AutomaticCalculation.Checked;

			Collar.Value = Sheet.CollarWidth;

			ShowName.Checked = Sheet.ShowText;
			NameBelow.Checked = Sheet.TextBelow;
			NameBelow.Enabled = ShowName.Checked;

			UseClampZones.Checked = Sheet.UseClampZones;
			EditClamps.Enabled = UseClampZones.Checked;
			
			TextHeight.Value = Sheet.TextHeight;
			SubtextHeight.Value = Sheet.SubtextHeight;

			foreach(string str in Sheet.Files)
			{
				this.comboBox1.Items.Add(str);
			}
			if(comboBox1.Items.Count > 0)
			{
				comboBox1.SelectedIndex = 0;
			}
			
			// Since the field is internal, code elsewhere in the assembly can disable this box
			// before Load. If it is disabled it is forced off; if not, the last saved choice is
			// restored from the user config.
			if( !this.UseTextAsName.Enabled )
			{this.UseTextAsName.Checked = false;}
			else
			{
				using(UserConfig config = new UserConfig(data.i96, false, false))
				{
					this.UseTextAsName.Checked = config.Bool(data.i74,false);
				}
			}

			using(UserConfig config = new UserConfig(data.i96, false, false))
			{
				EnableCollar.Checked = config.Bool(data.i75,true);
			}

			// A new sheet follows the remembered EnableCollar choice. When editing, the box is
			// hidden and the collar width is always editable, and button1_Click stores
			// Collar.Value without the EnableCollar check.
			if(!this.editmode)
			{
				Collar.Enabled = EnableCollar.Checked;
			}
			else 
			{
				this.EnableCollar.Visible = false;
				Collar.Enabled = true;
			}

			this.IndexButton.Text = data.i77 + sheetcounter.ToString();


        }



		/// <summary>
		/// Starts from the typed name, optionally replaced by a drawing text found inside the
		/// region. Every occurrence of the placeholder is replaced with the current counter, which
		/// then goes up by one. Example: counter 5 and a name with the placeholder gives "5" in its
		/// place and leaves the counter at 6, so the next sheet gets 6. A name without the
		/// placeholder leaves the counter unchanged.
		/// </summary>
		String CalcSheetName(Region2d reg)
		{
			String shn = this.SheetName.Text;

			if(this.UseTextAsName.Checked)
			{
				this.TryFindTextInRegion(reg,ref shn);
			}

			if(shn.IndexOf(data.i78)>=0)
			{
				int tmp = this.sheetcounter;
				this.sheetcounter++;
				shn = shn.Replace(data.i78,tmp.ToString());
			}

			return shn;
		}

		/// <summary>
		/// Visits every entity and takes the text of any text entity whose base point, moved by 0.1
		/// in x and in y, lies inside the region. If several match, the last one visited wins; if
		/// none match, shn keeps its value.
		/// </summary>
		void TryFindTextInRegion(Region2d region,ref string shn)
		{
			string temp = shn;
			CoreAPI.TraverseEntities(delegate(LinkListNode<Entity> ent)
			                         {
			                         	if(ent.Data is EntityText)
			                         	{
			                         		EntityText texent = ent.Data as EntityText;
			                         		Point2d pnt = texent.BasePoint;
			                         		Point2d check = new Point2d(pnt.x + (0.1),pnt.y+ (0.1));
			                         		if(region.Contains(check))
			                         		{
			                         			temp = texent.Text;
			                         		}
			                         	}
			                         });
			shn = temp;
		}

		

		/// <summary>
		/// Both paths set DialogResult to OK first. The edit path updates the one sheet in place
		/// and returns.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
		
			DialogResult = System.Windows.Forms.DialogResult.OK;
			if(this.editmode)
			{
				Sheet.Name = this.CalcSheetName(Sheet.Geometry);
				Sheet.Info = this.SheetInfo.Text;
				Sheet.Reference = Reference.Text;
				Sheet.Storage = Storage.Text;
				Sheet.Date = this.dateTimePicker1.Value;
				Sheet.User1 = User1.Text;
				Sheet.User2 = User2.Text;
				Sheet.User3 = User3.Text;
				Sheet.User4 = User4.Text;
				Sheet.User5 = User5.Text;
				Sheet.UseCostPerKg = this.UseCost.Checked;
				Sheet.CostPerKg = this.CostPerKg.Value;
				Sheet.SetSheetValue(MaterialValue.Value);
				Sheet.CalculateAutomatic = AutomaticCalculation.Checked;
				Sheet.CollarWidth = this.Collar.Value;
				// Text is shown only if the box is checked and at least one height is above 0.001.
				// With both heights at 0 it stays off even when checked.
				Sheet.ShowText = this.ShowName.Checked && (this.TextHeight.Value>0.001 || this.SubtextHeight.Value>0.001);
				Sheet.TextBelow = NameBelow.Checked;
				Sheet.UseClampZones = this.UseClampZones.Checked;
				Sheet.TextHeight = TextHeight.Value;
				Sheet.SubtextHeight = SubtextHeight.Value;
				Sheet.Quantity = this.qty;
				Sheet.Files.Clear();
				for(int i = 0;i<comboBox1.Items.Count;++i)
				{
					Sheet.Files.Add(comboBox1.Items[i].ToString());
				}

				return;
			}

			// A new sheet is split into one region per part. The first region stays on Sheet, and
			// each further region goes onto a copy made with the EntitySheet copy constructor. The
			// code expects at least one region in the list.
			List<Region2d> normalized = Sheet.Geometry.NormalizeSplit();
			Sheet.Geometry = normalized[0];
			
			for(int i = 1;i<normalized.Count;++i)
			{
				EntitySheet sht = new EntitySheet(Sheet);
				sht.Geometry = normalized[i];
				ExtraSheets.Add(sht);
			}

			// Index 0 is Sheet and index i is ExtraSheets[i-1]. Each sheet calls CalcSheetName on
			// its own, so with the placeholder in the name, sheets are numbered in split order.
			for(int i  = 0;i<ExtraSheets.Count+1;++i)
			{
				EntitySheet thser;
				if(i == 0) thser = Sheet;
				else thser = ExtraSheets[i-1];
				thser.Name = this.CalcSheetName(thser.Geometry);
				thser.Info = this.SheetInfo.Text;
				thser.Reference = Reference.Text;
				thser.Storage = Storage.Text;
				thser.Date = this.dateTimePicker1.Value;
				thser.User1 = User1.Text;
				thser.User2 = User2.Text;
				thser.User3 = User3.Text;
				thser.User4 = User4.Text;
				thser.User5 = User5.Text;
				thser.UseCostPerKg = this.UseCost.Checked;
				thser.CostPerKg = this.CostPerKg.Value;
				thser.SetSheetValue(MaterialValue.Value);
				thser.CalculateAutomatic = AutomaticCalculation.Checked;
				thser.Files.Clear();
				for(int j = 0;j<comboBox1.Items.Count;++j)
				{
					thser.Files.Add(comboBox1.Items[j].ToString());
				}
				// A new sheet gets no collar when EnableCollar is unchecked, whatever width is
				// entered.
				thser.CollarWidth = (this.EnableCollar.Checked?this.Collar.Value:0.0);
				thser.ShowText = this.ShowName.Checked  && (this.TextHeight.Value>0.001 || this.SubtextHeight.Value>0.001);
				thser.TextBelow = NameBelow.Checked;
				thser.UseClampZones = this.UseClampZones.Checked;
				thser.TextHeight = TextHeight.Value;
				thser.SubtextHeight = SubtextHeight.Value;
				thser.Quantity = this.qty;

				using(UserConfig config = new UserConfig(data.i96, false, false))
				{
					config[data.i75] = this.EnableCollar.Checked;
				}

				if(!this.editmode)
				{
					// Saves the typed name, still holding its placeholder rather than the
					// substituted number, plus the collar and text settings as defaults for the
					// next sheet.
					CamAPI.SystemVariables.DefaultSheetName = this.SheetName.Text;
					CamAPI.SystemVariables.DefaultSheetCollar = thser.CollarWidth;
					CamAPI.SystemVariables.DefaultSheetUseText = thser.ShowText;
					CamAPI.SystemVariables.DefaultSheetTextHeight = thser.TextHeight;
				
					if(this.UseTextAsName.Enabled)
					{
						using(UserConfig config = new UserConfig(data.i96, false, false))
						{
							config[data.i74] = this.UseTextAsName.Checked;
						}
					}
				}
			}
		}

		/// <summary>
		/// Only the cost fields changed live are restored. Clamp zone, size and texture edits stay
		/// on the sheet.
		/// </summary>
		private void button2_Click(object sender, System.EventArgs e)
		{
			Sheet.UseCostPerKg = OldUseCost;
			Sheet.CostPerKg = OldCostPerKg;
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}
		
		/// <summary>
		/// Prompts until the input parses as an integer or the prompt is cancelled. Cancelling
		/// leaves the counter and button text as they were. Example: "abc" shows the invalid-value
		/// message and asks again.
		/// </summary>
		void IndexButton_Click(object sender, EventArgs e)
		{
			int value = sheetcounter;
			string valstr = value.ToString();
			while(true)
			{
				if(!InputStringForm.Show(LTF.Value,Application.ProductName,ref valstr, true,true,false))
					return;
				if(Int32.TryParse(valstr,out value))
				{
					break;
				}
				MessageBox.Show(LTF.InvalidValue);
			}
			IndexButton.Text = data.i77+value.ToString();
			sheetcounter = value;
			return;
		}
		
		/// <summary>
		/// Runs on OK and on cancel alike, so numbers used by CalcSheetName stay consumed. Write
		/// failures are ignored so that they cannot stop the form from closing.
		/// </summary>
		void CreateSheetForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			string file = CoreAPI.PathShared + data.i72;
			try
			{
				System.IO.File.WriteAllText(file,sheetcounter.ToString());
			}
			catch
			{
				
			}
		}

		/// <summary>
		/// Adds every chosen path, duplicates included, and selects the last one added.
		/// </summary>
		void button13_Click(object sender, EventArgs e)
		{
			if(this.openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				foreach(string str in openFileDialog1.FileNames)
				{
					this.comboBox1.Items.Add(str);
				}
				this.comboBox1.SelectedIndex = this.comboBox1.Items.Count - 1;
			}
		}

		/// <summary>
		/// Selects the entry before the removed one. Example: removing index 2 selects 1; removing
		/// index 0 with items left selects 0; removing the only item sets -1, which clears the
		/// selection.
		/// </summary>
		void button5_Click(object sender, EventArgs e)
		{
			if(comboBox1.SelectedIndex >= 0)
			{
				int indexinto = comboBox1.SelectedIndex;
				comboBox1.Items.RemoveAt(comboBox1.SelectedIndex);
				--indexinto;
				if(indexinto < 0 && comboBox1.Items.Count > 0)
				{
					indexinto = 0;
				}
				comboBox1.SelectedIndex = indexinto;
			}

		}

		/// <summary>
		/// Hands the selected path to Process.Start to open it with its associated program, or
		/// reports the missing file.
		/// </summary>
		void button3_Click(object sender, EventArgs e)
		{
			if(comboBox1.SelectedIndex >= 0)
			{
				string fle = this.comboBox1.Text;
				if(System.IO.File.Exists(fle))
				{
					System.Diagnostics.Process.Start(fle);
				}
				else
				{
					MessageBox.Show(LTF.FileNotFound + data.i79+fle);
				}
			}
		}

		/// <summary>
		/// Applies the change to the sheet at once, so the preview and the drawing show the clamp
		/// zones before OK.
		/// </summary>
		void UseClampZones_CheckedChanged(object sender, EventArgs e)
		{
			Sheet.UseClampZones = this.UseClampZones.Checked;
			Sheet.Uncache();
			this.CreateSheetImage(Sheet);
			EditClamps.Enabled = UseClampZones.Checked;
			CoreAPI.Redraw();
		}

		void Quantity_Validated(object sender, EventArgs e)
		{
			qty = Quantity.IntValue;
		}

		/// <summary>
		/// Manual calculation is weight for the current material times that material's cost.
		/// </summary>
		void CalculateBtn_Click(object sender, EventArgs e)
		{
			MaterialValue.Value = Sheet.Weight(mat) * Sheet.MatCost(mat);
		}

		/// <summary>
		/// When automatic mode is on, the value field is read-only and is refilled from the sheet
		/// value script.
		/// </summary>
		void AutomaticCalculation_CheckedChanged(object sender, EventArgs e)
		{
			MaterialValue.Enabled = !AutomaticCalculation.Checked;
			CalculateBtn.Enabled = !AutomaticCalculation.Checked;
			if(AutomaticCalculation.Checked)
			{
				MaterialValue.Value = Sheet.RunSheetValueScript(mat,mac);
			}
		}

		void EnableCollar_CheckedChanged(object sender, EventArgs e)
		{
			this.Collar.Enabled = EnableCollar.Checked;

		}

		void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if(ClampZoneForm.Apply())
			{
				Sheet.Uncache();
				this.CreateSheetImage(Sheet);
			}
		}
		
		/// <summary>
		/// Writes the flag to the sheet before running the script, so the recalculated value
		/// already uses the new setting.
		/// </summary>
		void UseCost_CheckedChanged(object sender, EventArgs e)
		{
			Sheet.UseCostPerKg =UseCost.Checked;
			CostPerKg.Enabled = UseCost.Checked;
			if(AutomaticCalculation.Checked)
			{
				MaterialValue.Value = Sheet.RunSheetValueScript(mat,mac);
			}
		}
		
		void CostPerKg_Validated(object sender, EventArgs e)
		{
			Sheet.CostPerKg = CostPerKg.Value;
			if(AutomaticCalculation.Checked)
			{
				MaterialValue.Value = Sheet.RunSheetValueScript(mat,mac);
			}
		}
		
		void ShowName_CheckedChanged(object sender, EventArgs e)
		{
			this.NameBelow.Enabled = ShowName.Checked;
		}
		
		void button4_Click(object sender, EventArgs e)
		{
			
		}
		
		void XSize_Validated(object sender, EventArgs e)
		{
			ChangeSheetSize();
		}
		void YSize_Validated(object sender, EventArgs e)
		{
			ChangeSheetSize();
		}
		
		/// <summary>
		/// Rejects a zero or negative size with a message and leaves the geometry unchanged.
		/// Otherwise it keeps the bottom-left corner and builds a rectangle from it. Example:
		/// corner (10,20) with X 1000 and Y 500 gives extents (10,20) to (1010,520).
		/// </summary>
		void ChangeSheetSize()
		{
			if(XSize.Value <= 0.0 || YSize.Value <= 0.0)
			{
				MessageBox.Show(data.i97);
				return;
			}
			Point2d start = Sheet.Extents.BottomLeft;
			Extents2d ext = new Extents2d(start.x,start.y,start.x+XSize.Value,start.y+YSize.Value);
			Sheet.Geometry = new Region2d(ext.ToPoly());
			Sheet.Uncache();
			this.CreateSheetImage(Sheet);
			CoreAPI.Redraw();
		}
		
		/// <summary>
		/// Copies the edited text back only when ShowModal returns the string data.i80.
		/// </summary>
		void button4_Click_1(object sender, EventArgs e)
		{
			using(MachineExtraForm xtraForm = new MachineExtraForm(this.SheetInfo.Text, LTF.Info))
			{
				if((xtraForm.ShowModal()  as string) == data.i80)
				{
					this.SheetInfo.Text = xtraForm.Text;
				}
			}
		}
		
		/// <summary>
		/// Browse for an image file
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void button4_Click_2(object sender, EventArgs e)
		{
			// If an image overlaps the sheet, Yes textures the sheet from that image, resized
			// against the sheet extents with factor 0.75, and No falls through to the file dialog.
			// Cancel does nothing.
			EntityImage undimg = FindUnderlyingImage();
			if(undimg != null)
			{
				DialogResult res = MessageBox.Show(data.i81,data.i82,MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2);
				if(res == DialogResult.Cancel)
				{
					return;
				}
				if(res == DialogResult.Yes)
				{
					EntityImage img = CommandRescaleImage.ResizeImage(undimg,Sheet.Extents,0.75);
					Image img2 = img.GetImage();
					Sheet.Texture = new Texture((Bitmap)img2);
					Sheet.PatternTransform = img.Matrix;
					Sheet.Uncache();
					this.CreateSheetImage(Sheet);
					CoreAPI.Redraw();
					img2.Dispose();
					return;
				}
			}
			OpenFileDialog opDiag = new OpenFileDialog();
			opDiag.Multiselect = false;
			opDiag.Filter = data.i83;
			
			if(opDiag.ShowDialog() == DialogResult.OK)
			{
				Sheet.Texture = new Texture(opDiag.FileName);
				Sheet.Uncache();
				this.CreateSheetImage(Sheet);
				CoreAPI.Redraw();
			}
		}
		

		
		Matrix2d GetPatternTransform(DALVEREX.DORROTRA.CAD.EntityImage img,Extents2d bb)
		{
			Poly2d copy = bb.ToPoly();
			img.GetCorners(out Point2d br,out Point2d tr,out Point2d tl,out Point2d bl);
			Poly2d imgpoly = new Poly2d(br,tr,tl,bl);
			copy.Transform(img.Matrix.Inverse);
			imgpoly.Transform(img.Matrix.Inverse);
			imgpoly.Closed = true;
			CadAPI.AddPoly(imgpoly,CadColor.Red);
			CadAPI.AddPoly(copy,CadColor.Yellow);
			return img.Matrix;
		}
		
		//Find a rasterimage entity in the underlying drawing.. we will use it for texturing the sheet
		EntityImage FindUnderlyingImage()
		{
			EntityImage img = null;
			CoreAPI.TraverseEntities(CoreAPI.CurrentDrawing.ModelSpace.Data, (LinkListNode<Entity> node) =>
			                         {
			                         	if(img == null && node.Data is EntityImage && node.Data.Extents.Overlaps(Sheet.Extents))
			                         	{
			                         		img = node.Data as EntityImage;
			                         	}
			                         });
			return img;
		}
		
		/// <summary>
		/// Removes the texture and refreshes both views.
		/// </summary>
		void button6_Click(object sender, EventArgs e)
		{
			Sheet.Texture = null;
			Sheet.Uncache();
			this.CreateSheetImage(Sheet);
			CoreAPI.Redraw();
		}
		
		void user1Label_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			SetUserLabel(user1Label, data.i67);
		}

		/// <summary>
		/// On confirm, the trimmed text replaces only this caption. The other four are reloaded
		/// from the file so that they keep their stored values. Text equal to data.i84 is dropped
		/// without saving.
		/// </summary>
		void SetUserLabel(LinkLabel lbl, string caption)
		{
			string rsl = lbl.Text;
			if(InputStringForm.Show(caption,LTF.UserData,ref rsl, true,false,false))
            {
				rsl = rsl.Trim();
				if(rsl == data.i84)return;
				Dictionary<string,string> labels = GetUserLabels();
				labels[caption] = rsl;
				lbl.Text = rsl;
				CreateSheetForm.SaveUserLabels(labels);
			}
		}

		void user2Label_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			SetUserLabel(user2Label,data.i68);
		}

		void user3Label_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			SetUserLabel(user3Label,data.i69);
		}

		void user4Label_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			SetUserLabel(user4Label,data.i70);
		}

		void user5Label_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			SetUserLabel(user5Label,data.i71);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateSheetForm));
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.SheetName = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.IndexButton = new System.Windows.Forms.Button();
			this.ShowName = new System.Windows.Forms.CheckBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.UseTextAsName = new System.Windows.Forms.CheckBox();
			this.SheetInfo = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.button3 = new System.Windows.Forms.Button();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.button13 = new System.Windows.Forms.Button();
			this.button5 = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.UseClampZones = new System.Windows.Forms.CheckBox();
			this.Reference = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.Storage = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.AutomaticCalculation = new System.Windows.Forms.CheckBox();
			this.CalculateBtn = new System.Windows.Forms.Button();
			this.WeightLabel = new System.Windows.Forms.Label();
			this.EnableCollar = new System.Windows.Forms.CheckBox();
			this.EditClamps = new System.Windows.Forms.LinkLabel();
			this.UseCost = new System.Windows.Forms.CheckBox();
			this.NameBelow = new System.Windows.Forms.CheckBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.button4 = new System.Windows.Forms.Button();
			this.button6 = new System.Windows.Forms.Button();
			this.User1 = new System.Windows.Forms.TextBox();
			this.user1Label = new System.Windows.Forms.LinkLabel();
			this.User2 = new System.Windows.Forms.TextBox();
			this.user2Label = new System.Windows.Forms.LinkLabel();
			this.User3 = new System.Windows.Forms.TextBox();
			this.user3Label = new System.Windows.Forms.LinkLabel();
			this.User4 = new System.Windows.Forms.TextBox();
			this.user4Label = new System.Windows.Forms.LinkLabel();
			this.User5 = new System.Windows.Forms.TextBox();
			this.user5Label = new System.Windows.Forms.LinkLabel();
			this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
			this.label10 = new System.Windows.Forms.Label();
			this.YSize = new DALVEREX.DORROTRA.UniEdit();
			this.XSize = new DALVEREX.DORROTRA.UniEdit();
			this.CostPerKg = new DALVEREX.DORROTRA.UniEdit();
			this.Weight = new DALVEREX.DORROTRA.UniLabel();
			this.MaterialValue = new DALVEREX.DORROTRA.UniEdit();
			this.Quantity = new DALVEREX.DORROTRA.UniEdit();
			this.SubtextHeight = new DALVEREX.DORROTRA.UniEdit();
			this.TextHeight = new DALVEREX.DORROTRA.UniEdit();
			this.Collar = new DALVEREX.DORROTRA.UniEdit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.button1, data.i26);
			this.button1.Name = data.i26;
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.button2, data.i27);
			this.button2.Name = data.i27;
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// SheetName
			// 
			resources.ApplyResources(this.SheetName, data.i28);
			this.SheetName.Name = data.i28;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, data.i25);
			this.label1.Name = data.i25;
			// 
			// IndexButton
			// 
			resources.ApplyResources(this.IndexButton, data.i29);
			this.IndexButton.Name = data.i29;
			this.IndexButton.UseVisualStyleBackColor = true;
			this.IndexButton.Click += new System.EventHandler(this.IndexButton_Click);
			// 
			// ShowName
			// 
			resources.ApplyResources(this.ShowName, data.i30);
			this.ShowName.Name = data.i30;
			this.ShowName.UseVisualStyleBackColor = true;
			this.ShowName.CheckedChanged += new System.EventHandler(this.ShowName_CheckedChanged);
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, data.i31);
			this.pictureBox1.Name = data.i31;
			this.pictureBox1.TabStop = false;
			// 
			// UseTextAsName
			// 
			resources.ApplyResources(this.UseTextAsName, data.i32);
			this.UseTextAsName.Name = data.i32;
			this.UseTextAsName.UseVisualStyleBackColor = true;
			// 
			// SheetInfo
			// 
			this.SheetInfo.AcceptsReturn = true;
			this.SheetInfo.BackColor = System.Drawing.SystemColors.Info;
			resources.ApplyResources(this.SheetInfo, data.i33);
			this.SheetInfo.Name = data.i33;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, data.i85);
			this.label2.Name = data.i85;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.button3);
			this.groupBox1.Controls.Add(this.comboBox1);
			this.groupBox1.Controls.Add(this.button13);
			this.groupBox1.Controls.Add(this.button5);
			resources.ApplyResources(this.groupBox1, data.i86);
			this.groupBox1.Name = data.i86;
			this.groupBox1.TabStop = false;
			// 
			// button3
			// 
			this.button3.Image = global::DALVEREX.DORROTRA.Glyphs.stdbtn_edit;
			resources.ApplyResources(this.button3, data.i34);
			this.button3.Name = data.i34;
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.DropDownWidth = 100;
			this.comboBox1.FormattingEnabled = true;
			resources.ApplyResources(this.comboBox1, data.i87);
			this.comboBox1.Name = data.i87;
			// 
			// button13
			// 
			this.button13.Image = global::DALVEREX.DORROTRA.Glyphs.stdbtn_add;
			resources.ApplyResources(this.button13, data.i88);
			this.button13.Name = data.i88;
			this.button13.UseVisualStyleBackColor = true;
			this.button13.Click += new System.EventHandler(this.button13_Click);
			// 
			// button5
			// 
			this.button5.Image = global::DALVEREX.DORROTRA.Glyphs.stdbtn_remove;
			resources.ApplyResources(this.button5, data.i35);
			this.button5.Name = data.i35;
			this.button5.UseVisualStyleBackColor = true;
			this.button5.Click += new System.EventHandler(this.button5_Click);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.FileName = data.i98;
			this.openFileDialog1.Multiselect = true;
			// 
			// UseClampZones
			// 
			resources.ApplyResources(this.UseClampZones, data.i36);
			this.UseClampZones.Name = data.i36;
			this.UseClampZones.UseVisualStyleBackColor = true;
			this.UseClampZones.CheckedChanged += new System.EventHandler(this.UseClampZones_CheckedChanged);
			// 
			// Reference
			// 
			resources.ApplyResources(this.Reference, data.i37);
			this.Reference.Name = data.i37;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, data.i38);
			this.label3.Name = data.i38;
			// 
			// Storage
			// 
			resources.ApplyResources(this.Storage, data.i39);
			this.Storage.Name = data.i39;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, data.i40);
			this.label4.Name = data.i40;
			// 
			// AutomaticCalculation
			// 
			resources.ApplyResources(this.AutomaticCalculation, data.i41);
			this.AutomaticCalculation.Name = data.i41;
			this.AutomaticCalculation.UseVisualStyleBackColor = true;
			this.AutomaticCalculation.CheckedChanged += new System.EventHandler(this.AutomaticCalculation_CheckedChanged);
			// 
			// CalculateBtn
			// 
			this.CalculateBtn.Image = global::DALVEREX.DORROTRA.Properties.Resources.calc1;
			resources.ApplyResources(this.CalculateBtn, data.i42);
			this.CalculateBtn.Name = data.i42;
			this.CalculateBtn.UseVisualStyleBackColor = true;
			this.CalculateBtn.Click += new System.EventHandler(this.CalculateBtn_Click);
			// 
			// WeightLabel
			// 
			resources.ApplyResources(this.WeightLabel, data.i43);
			this.WeightLabel.Name = data.i43;
			// 
			// EnableCollar
			// 
			resources.ApplyResources(this.EnableCollar, data.i44);
			this.EnableCollar.Checked = true;
			this.EnableCollar.CheckState = System.Windows.Forms.CheckState.Checked;
			this.EnableCollar.Name = data.i44;
			this.EnableCollar.UseVisualStyleBackColor = true;
			this.EnableCollar.CheckedChanged += new System.EventHandler(this.EnableCollar_CheckedChanged);
			// 
			// EditClamps
			// 
			resources.ApplyResources(this.EditClamps, data.i45);
			this.EditClamps.Name = data.i45;
			this.EditClamps.TabStop = true;
			this.EditClamps.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// UseCost
			// 
			resources.ApplyResources(this.UseCost, data.i46);
			this.UseCost.Name = data.i46;
			this.UseCost.UseVisualStyleBackColor = true;
			this.UseCost.CheckedChanged += new System.EventHandler(this.UseCost_CheckedChanged);
			// 
			// NameBelow
			// 
			resources.ApplyResources(this.NameBelow, data.i47);
			this.NameBelow.Name = data.i47;
			this.NameBelow.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, data.i48);
			this.panel1.Name = data.i48;
			// 
			// button4
			// 
			resources.ApplyResources(this.button4, data.i49);
			this.button4.Name = data.i49;
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new System.EventHandler(this.button4_Click_2);
			// 
			// button6
			// 
			this.button6.Image = global::DALVEREX.DORROTRA.Glyphs.stdbtn_erase;
			resources.ApplyResources(this.button6, data.i50);
			this.button6.Name = data.i50;
			this.button6.UseVisualStyleBackColor = true;
			this.button6.Click += new System.EventHandler(this.button6_Click);
			// 
			// User1
			// 
			resources.ApplyResources(this.User1, data.i67);
			this.User1.Name = data.i67;
			// 
			// user1Label
			// 
			resources.ApplyResources(this.user1Label, data.i51);
			this.user1Label.Name = data.i51;
			this.user1Label.TabStop = true;
			this.user1Label.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.user1Label_LinkClicked);
			// 
			// User2
			// 
			resources.ApplyResources(this.User2, data.i68);
			this.User2.Name = data.i68;
			// 
			// user2Label
			// 
			resources.ApplyResources(this.user2Label, data.i52);
			this.user2Label.Name = data.i52;
			this.user2Label.TabStop = true;
			this.user2Label.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.user2Label_LinkClicked);
			// 
			// User3
			// 
			resources.ApplyResources(this.User3, data.i69);
			this.User3.Name = data.i69;
			// 
			// user3Label
			// 
			resources.ApplyResources(this.user3Label, data.i53);
			this.user3Label.Name = data.i53;
			this.user3Label.TabStop = true;
			this.user3Label.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.user3Label_LinkClicked);
			// 
			// User4
			// 
			resources.ApplyResources(this.User4, data.i70);
			this.User4.Name = data.i70;
			// 
			// user4Label
			// 
			resources.ApplyResources(this.user4Label, data.i54);
			this.user4Label.Name = data.i54;
			this.user4Label.TabStop = true;
			this.user4Label.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.user4Label_LinkClicked);
			// 
			// User5
			// 
			resources.ApplyResources(this.User5, data.i71);
			this.User5.Name = data.i71;
			// 
			// user5Label
			// 
			resources.ApplyResources(this.user5Label, data.i55);
			this.user5Label.Name = data.i55;
			this.user5Label.TabStop = true;
			this.user5Label.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.user5Label_LinkClicked);
			// 
			// dateTimePicker1
			// 
			this.dateTimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			resources.ApplyResources(this.dateTimePicker1, data.i89);
			this.dateTimePicker1.Name = data.i89;
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, data.i99);
			this.label10.Name = data.i99;
			// 
			// YSize
			// 
			this.YSize.DecimalPlaces = 2;
			this.YSize.DefaultColor = System.Drawing.Color.Blue;
			this.YSize.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.YSize.EditValue = 3.5;
			resources.ApplyResources(this.YSize, data.i9);
			this.YSize.MinValue = 0;
			this.YSize.Name = data.i9;
			this.YSize.TextBackColor = System.Drawing.SystemColors.Window;
			this.YSize.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.YSize.USDecimalPlaces = 3;
			this.YSize.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.YSize.Value = 3.5;
			this.YSize.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.YSize.Validated += new System.EventHandler(this.YSize_Validated);
			// 
			// XSize
			// 
			this.XSize.DecimalPlaces = 2;
			this.XSize.DefaultColor = System.Drawing.Color.Blue;
			this.XSize.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.XSize.EditValue = 3.5;
			resources.ApplyResources(this.XSize, data.i8);
			this.XSize.MinValue = 0;
			this.XSize.Name = data.i8;
			this.XSize.TextBackColor = System.Drawing.SystemColors.Window;
			this.XSize.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.XSize.USDecimalPlaces = 3;
			this.XSize.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.XSize.Value = 3.5;
			this.XSize.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.XSize.Validated += new System.EventHandler(this.XSize_Validated);
			// 
			// CostPerKg
			// 
			this.CostPerKg.BackColor = System.Drawing.SystemColors.Control;
			this.CostPerKg.DecimalPlaces = 2;
			this.CostPerKg.DefaultColor = System.Drawing.Color.Blue;
			this.CostPerKg.EditUnitPer = DALVEREX.DORROTRA.UnitType.KiloGram;
			this.CostPerKg.EditValue = 0;
			resources.ApplyResources(this.CostPerKg, data.i100);
			this.CostPerKg.FixedDecimals = true;
			this.CostPerKg.MinValue = 0;
			this.CostPerKg.MinValueEnabled = true;
			this.CostPerKg.Name = data.i100;
			this.CostPerKg.TextBackColor = System.Drawing.SystemColors.Window;
			this.CostPerKg.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.CostPerKg.USDecimalPlaces = 2;
			this.CostPerKg.USEditUnitPer = DALVEREX.DORROTRA.UnitType.USPound;
			this.CostPerKg.Validated += new System.EventHandler(this.CostPerKg_Validated);
			// 
			// Weight
			// 
			resources.ApplyResources(this.Weight, data.i90);
			this.Weight.EditUnit = DALVEREX.DORROTRA.UnitType.KiloGram;
			this.Weight.EditValue = 0;
			this.Weight.Name = data.i90;
			this.Weight.USDecimalPlaces = 3;
			this.Weight.USEditUnit = DALVEREX.DORROTRA.UnitType.USPound;
			// 
			// MaterialValue
			// 
			this.MaterialValue.DecimalPlaces = 2;
			this.MaterialValue.DefaultColor = System.Drawing.Color.Blue;
			this.MaterialValue.EditValue = 0;
			resources.ApplyResources(this.MaterialValue, data.i76);
			this.MaterialValue.MinValue = 0;
			this.MaterialValue.MinValueEnabled = true;
			this.MaterialValue.Name = data.i76;
			this.MaterialValue.TextBackColor = System.Drawing.SystemColors.Window;
			this.MaterialValue.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.MaterialValue.USDecimalPlaces = 2;
			// 
			// Quantity
			// 
			this.Quantity.DecimalPlaces = 0;
			this.Quantity.DefaultColor = System.Drawing.Color.Blue;
			this.Quantity.EditValue = 1;
			resources.ApplyResources(this.Quantity, data.i56);
			this.Quantity.MaxValueEnabled = true;
			this.Quantity.MinValue = 0;
			this.Quantity.MinValueEnabled = true;
			this.Quantity.Name = data.i56;
			this.Quantity.TextBackColor = System.Drawing.SystemColors.Window;
			this.Quantity.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.Quantity.USDecimalPlaces = 0;
			this.Quantity.Value = 1;
			this.Quantity.Validated += new System.EventHandler(this.Quantity_Validated);
			// 
			// SubtextHeight
			// 
			this.SubtextHeight.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
			this.SubtextHeight.DefaultColor = System.Drawing.Color.Blue;
			this.SubtextHeight.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.SubtextHeight.EditValue = 3.5;
			resources.ApplyResources(this.SubtextHeight, data.i101);
			this.SubtextHeight.MaxValueEnabled = true;
			this.SubtextHeight.MinValue = 0;
			this.SubtextHeight.MinValueEnabled = true;
			this.SubtextHeight.Name = data.i101;
			this.SubtextHeight.TextBackColor = System.Drawing.SystemColors.Window;
			this.SubtextHeight.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.SubtextHeight.USDecimalPlaces = 3;
			this.SubtextHeight.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.SubtextHeight.USSymbolText = data.i102;
			this.SubtextHeight.Value = 3.5;
			this.SubtextHeight.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			// 
			// TextHeight
			// 
			this.TextHeight.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
			this.TextHeight.DefaultColor = System.Drawing.Color.Blue;
			this.TextHeight.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.TextHeight.EditValue = 3.5;
			resources.ApplyResources(this.TextHeight, data.i91);
			this.TextHeight.MaxValueEnabled = true;
			this.TextHeight.MinValue = 0;
			this.TextHeight.MinValueEnabled = true;
			this.TextHeight.Name = data.i91;
			this.TextHeight.TextBackColor = System.Drawing.SystemColors.Window;
			this.TextHeight.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.TextHeight.USDecimalPlaces = 3;
			this.TextHeight.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.TextHeight.USSymbolText = data.i92;
			this.TextHeight.Value = 3.5;
			this.TextHeight.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			// 
			// Collar
			// 
			this.Collar.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
			this.Collar.DefaultColor = System.Drawing.Color.Blue;
			this.Collar.EditUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			this.Collar.EditValue = 10;
			resources.ApplyResources(this.Collar, data.i93);
			this.Collar.MaxValueEnabled = true;
			this.Collar.MinValue = 0;
			this.Collar.MinValueEnabled = true;
			this.Collar.Name = data.i93;
			this.Collar.TextBackColor = System.Drawing.SystemColors.Window;
			this.Collar.TextForeColor = System.Drawing.SystemColors.WindowText;
			this.Collar.USDecimalPlaces = 3;
			this.Collar.USEditUnit = DALVEREX.DORROTRA.UnitType.Inch;
			this.Collar.USSymbolText = data.i94;
			this.Collar.Value = 10;
			this.Collar.ValueUnit = DALVEREX.DORROTRA.UnitType.Millimeter;
			// 
			// CreateSheetForm
			// 
			this.AcceptButton = this.button1;
			resources.ApplyResources(this, data.i57);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button2;
			this.Controls.Add(this.label10);
			this.Controls.Add(this.dateTimePicker1);
			this.Controls.Add(this.User5);
			this.Controls.Add(this.user5Label);
			this.Controls.Add(this.User4);
			this.Controls.Add(this.user4Label);
			this.Controls.Add(this.User3);
			this.Controls.Add(this.user3Label);
			this.Controls.Add(this.User2);
			this.Controls.Add(this.user2Label);
			this.Controls.Add(this.User1);
			this.Controls.Add(this.user1Label);
			this.Controls.Add(this.button6);
			this.Controls.Add(this.button4);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.YSize);
			this.Controls.Add(this.XSize);
			this.Controls.Add(this.NameBelow);
			this.Controls.Add(this.UseCost);
			this.Controls.Add(this.CostPerKg);
			this.Controls.Add(this.EditClamps);
			this.Controls.Add(this.EnableCollar);
			this.Controls.Add(this.Weight);
			this.Controls.Add(this.WeightLabel);
			this.Controls.Add(this.CalculateBtn);
			this.Controls.Add(this.AutomaticCalculation);
			this.Controls.Add(this.MaterialValue);
			this.Controls.Add(this.Storage);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.Reference);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.Quantity);
			this.Controls.Add(this.UseClampZones);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.SubtextHeight);
			this.Controls.Add(this.SheetInfo);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.UseTextAsName);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.ShowName);
			this.Controls.Add(this.TextHeight);
			this.Controls.Add(this.Collar);
			this.Controls.Add(this.IndexButton);
			this.Controls.Add(this.SheetName);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = data.i95;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CreateSheetForm_FormClosing);
			this.Load += new System.EventHandler(this.CreateSheetForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion


		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.TextBox SheetName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button IndexButton;
		private DALVEREX.DORROTRA.UniEdit Collar;
		private DALVEREX.DORROTRA.UniEdit TextHeight;
		private System.Windows.Forms.CheckBox ShowName;
		private System.Windows.Forms.PictureBox pictureBox1;
		/// <summary>
		/// Internal rather than private so that code in the same assembly can enable or disable it
		/// before Load reads its state.
		/// </summary>
		internal System.Windows.Forms.CheckBox UseTextAsName;
		private System.Windows.Forms.TextBox SheetInfo;
		private System.Windows.Forms.Label label2;
		private DALVEREX.DORROTRA.UniEdit SubtextHeight;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button button13;
		private System.Windows.Forms.Button button5;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.CheckBox UseClampZones;
		private DALVEREX.DORROTRA.UniEdit Quantity;
		private System.Windows.Forms.TextBox Reference;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox Storage;
		private System.Windows.Forms.Label label4;
		private DALVEREX.DORROTRA.UniEdit MaterialValue;
		private System.Windows.Forms.CheckBox AutomaticCalculation;
		private System.Windows.Forms.Button CalculateBtn;
		private System.Windows.Forms.Label WeightLabel;
		private DALVEREX.DORROTRA.UniLabel Weight;
		private System.Windows.Forms.CheckBox EnableCollar;
		private System.Windows.Forms.LinkLabel EditClamps;
		private DALVEREX.DORROTRA.UniEdit CostPerKg;
		private System.Windows.Forms.CheckBox UseCost;
		private System.Windows.Forms.CheckBox NameBelow;
		private DALVEREX.DORROTRA.UniEdit XSize;
		private DALVEREX.DORROTRA.UniEdit YSize;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.Button button6;
		private System.Windows.Forms.TextBox User1;
		private System.Windows.Forms.LinkLabel user1Label;
		private System.Windows.Forms.TextBox User2;
		private System.Windows.Forms.LinkLabel user2Label;
		private System.Windows.Forms.TextBox User3;
		private System.Windows.Forms.LinkLabel user3Label;
		private System.Windows.Forms.TextBox User4;
		private System.Windows.Forms.LinkLabel user4Label;
		private System.Windows.Forms.TextBox User5;
		private System.Windows.Forms.LinkLabel user5Label;
		private System.Windows.Forms.DateTimePicker dateTimePicker1;
		private System.Windows.Forms.Label label10;
			/// <summary>
		/// Holder of this form's hidden strings, of the same kind as ad.ajm; its source is not part of
		/// the program's files, so each one is empty, but for i78, the placeholder that the sheet name
		/// is searched for and replaced (String.Replace takes no empty string): one zero char.
		/// </summary>
		static class data
		{
			public static string i8 => string.Empty;
			public static string i9 => string.Empty;
			public static string i25 => string.Empty;
			public static string i26 => string.Empty;
			public static string i27 => string.Empty;
			public static string i28 => string.Empty;
			public static string i29 => string.Empty;
			public static string i30 => string.Empty;
			public static string i31 => string.Empty;
			public static string i32 => string.Empty;
			public static string i33 => string.Empty;
			public static string i34 => string.Empty;
			public static string i35 => string.Empty;
			public static string i36 => string.Empty;
			public static string i37 => string.Empty;
			public static string i38 => string.Empty;
			public static string i39 => string.Empty;
			public static string i40 => string.Empty;
			public static string i41 => string.Empty;
			public static string i42 => string.Empty;
			public static string i43 => string.Empty;
			public static string i44 => string.Empty;
			public static string i45 => string.Empty;
			public static string i46 => string.Empty;
			public static string i47 => string.Empty;
			public static string i48 => string.Empty;
			public static string i49 => string.Empty;
			public static string i50 => string.Empty;
			public static string i51 => string.Empty;
			public static string i52 => string.Empty;
			public static string i53 => string.Empty;
			public static string i54 => string.Empty;
			public static string i55 => string.Empty;
			public static string i56 => string.Empty;
			public static string i57 => string.Empty;
			public static string i67 => string.Empty;
			public static string i68 => string.Empty;
			public static string i69 => string.Empty;
			public static string i70 => string.Empty;
			public static string i71 => string.Empty;
			public static string i72 => string.Empty;
			public static string i73 => string.Empty;
			public static string i74 => string.Empty;
			public static string i75 => string.Empty;
			public static string i76 => string.Empty;
			public static string i77 => string.Empty;
			public static string i78 => "\0";
			public static string i79 => string.Empty;
			public static string i80 => string.Empty;
			public static string i81 => string.Empty;
			public static string i82 => string.Empty;
			public static string i83 => string.Empty;
			public static string i84 => string.Empty;
			public static string i85 => string.Empty;
			public static string i86 => string.Empty;
			public static string i87 => string.Empty;
			public static string i88 => string.Empty;
			public static string i89 => string.Empty;
			public static string i90 => string.Empty;
			public static string i91 => string.Empty;
			public static string i92 => string.Empty;
			public static string i93 => string.Empty;
			public static string i94 => string.Empty;
			public static string i95 => string.Empty;
			public static string i96 => string.Empty;
			public static string i97 => string.Empty;
			public static string i98 => string.Empty;
			public static string i99 => string.Empty;
			public static string i100 => string.Empty;
			public static string i101 => string.Empty;
			public static string i102 => string.Empty;
		}
	}
}
