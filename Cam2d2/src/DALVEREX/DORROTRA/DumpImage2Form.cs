/*
 * Renders the drawing entities that overlap a given world rectangle into an image, then saves it
 * as a PNG or EMF file or puts it on the clipboard. The constructor proposes a pixel size from the
 * rectangle's screen projection. Load then restores the saved settings and fills the plot style
 * list, and FormClosed writes those settings back. Both action buttons go through CreateFile,
 * which collects the overlapping entities in draw order and paints them with ImageDumper2, through
 * a PlotterAggregate when a plot style is chosen. The static SaveToFile does the same without the
 * form, using screen colours and no margin.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using Turtle;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using ad;

namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// Summary description for DumpImage2Form.
	/// </summary>
	public partial class DumpImage2Form : System.Windows.Forms.Form
	{
		/// <summary>
		/// Pixel limits for the size proposed from the screen projection.
		/// </summary>
		const int MinSize = 16;
		const int MaxSize = 2000;
		
		/// <summary>
		/// Pixel width, height and margin read by CreateFile. The constructor fills width and
		/// height, and Load fills the margin from the configuration.
		/// </summary>
		private UniEdit				PicWidth;
		private UniEdit				PicHeight;
		private UniEdit				PicMargin;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton StyleScreen;
		private System.Windows.Forms.RadioButton StylePlot;
		internal System.Windows.Forms.ComboBox PlotStylesList;
		/// <summary>
		/// Directory of the last successful file save. It is loaded in Load, may be null when
		/// nothing was stored, and is written back on close.
		/// </summary>
		private string SaveDirectory;
		private System.Windows.Forms.Label label1;
		internal System.Windows.Forms.ComboBox Format;
		private System.Windows.Forms.Button ClipboardBtn;
		private System.Windows.Forms.Button FileBtn;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.CheckBox Transparent;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		/// <summary>
		/// World region to render, fixed at construction. CreateFile uses it both to pick entities
		/// and to frame the image.
		/// </summary>
		private Genamo.Extents2d worldrect;

		/// <summary>
		/// 指定した範囲のビットマップを作る．
		/// 白黒反転なし
		/// リサイズなどあり
		/// </summary>
		public DumpImage2Form(Genamo.Extents2d ext)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			Translator.TranslateForm(this, true);
			
			// A region projecting to 5 x 3000 pixels becomes 16 x 2000.
			Rectangle2i Dst = DirectDrawUtil.ToScreen(CoreAPI.CurrentDrawing, ext);
			int	w = Dst.Width, h = Dst.Height;
			if(w < MinSize) w = MinSize;
			if(h < MinSize) h = MinSize;
			if(w > MaxSize) w = MaxSize;
			if(h > MaxSize) h = MaxSize;
			
			// These are only proposals. The user may edit them within the 4 to 5000 limits the
			// controls get in InitializeComponent.
			PicWidth.Value = w;
			PicHeight.Value = h;
			worldrect = ext;
		}

		/// <summary>
		/// Runs after the constructor, so the proposed size stays while the other controls take
		/// their saved values.
		/// </summary>
		private void DumpImage2Form_Load(object sender, EventArgs e)
		{
			string lastplottername;
			using (UserConfig mc = new UserConfig(Application.ProductName, false, false))
			{
				// Restores the last dialog settings. Format index 0 means bitmap, and any other
				// index means metafile.
				PicMargin.Value = mc.Int(mc_keys.PIC_MARGIN, 4);
				Transparent.Checked = mc.Bool(mc_keys.PIC_TRANSP, false);
				Format.SelectedIndex = mc.Int(mc_keys.PIC_FORMAT, 0);
				// With no saved value this defaults to true, so screen style is chosen.
				if(mc.Bool(mc_keys.PIC_SCREENVIEW, true))
					StyleScreen.Checked = true;
				else
					StylePlot.Checked = true;
				// The default is the no-plot-style-table name. FillPlotStylesList selects it only
				// if some list entry matches it.
				lastplottername = mc.String(mc_keys.PIC_PENTABLE, Strings.ACAD_NoPlotStyleTable);
				SaveDirectory = mc.String(mc_keys.PIC_DIR, null);
			}
			
			FillPlotStylesList(lastplottername);
		}

		/// <summary>
		/// Runs on every close, including Cancel, so the settings are saved as edited even when
		/// nothing was exported.
		/// </summary>
		private void DumpImage2Form_FormClosed(object sender, FormClosedEventArgs e)
		{
			using (UserConfig mc = new UserConfig(Application.ProductName, false, false))
			{
				mc[mc_keys.PIC_MARGIN] = (int)PicMargin.Value;
				mc[mc_keys.PIC_TRANSP] = Transparent.Checked;
				mc[mc_keys.PIC_FORMAT] = Format.SelectedIndex;
				mc[mc_keys.PIC_SCREENVIEW] = StyleScreen.Checked;
				// The style name is saved even when screen style is chosen, so it can be
				// reselected next time.
				mc[mc_keys.PIC_PENTABLE] = PlotStylesList.Text;
				mc[mc_keys.PIC_DIR] = SaveDirectory;
			}
		}

		private void FileBtn_Click(object sender, EventArgs e)
		{
			// Format index 0 uses the PNG filter. Any other index uses the EMF filter.
			if(Format.SelectedIndex == 0)
				saveFileDialog1.Filter = FILTER_BMP;
			else
				saveFileDialog1.Filter = FILTER_EMF;
			
			
			// The stored directory is used only if it is set and CoreAPI.FileExists accepts it.
			// Otherwise the dialog keeps its own starting folder.
			if(!string.IsNullOrWhiteSpace(SaveDirectory) && CoreAPI.FileExists(SaveDirectory, 3000))
				saveFileDialog1.InitialDirectory = SaveDirectory;

			if(saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				// The directory is remembered and the form closed only on success. On failure the
				// form stays open.
				if(CreateFile(saveFileDialog1.FileName))
				{
					SaveDirectory = Path.GetDirectoryName(saveFileDialog1.FileName);
					Close();	
				}
				else
				{
					System.Windows.Forms.MessageBox.Show(L.FILE_SAVE_ERROR + saveFileDialog1.FileName);
				}
			}
		}

		
		private string GetTempFileName()
		{
			// A fixed name, so each clipboard copy overwrites the previous temporary file.
			return System.IO.Path.Combine(System.IO.Path.GetTempPath(), Application.ProductName + (Format.SelectedIndex == 0 ? FILTER_BMP_EXT : FILTER_EMF_EXT));
		}

		/// <summary>
		/// Uses screen colours with no margin or transparency, at the clamped projected size.
		/// </summary>
		public static bool SaveToFile(Genamo.Extents2d bb, string filename)
		{
			// Same clamp as the constructor. For example, a projection of 1 x 2500 becomes 16 x
			// 2000.
			Rectangle2i persist = DirectDrawUtil.ToScreen(CoreAPI.CurrentDrawing, bb);
			
			int w = persist.Width, h = persist.Height;
			if(w < MinSize) w = MinSize;
			if(h < MinSize) h = MinSize;
			if(w > MaxSize) w = MaxSize;
			if(h > MaxSize) h = MaxSize;
		
			int margin = 0; // marginは今のまま
			int width, height;
			
			width = w;
			height = h;

			try
			{
				if((width - margin * 2) <= 0 || (height - margin * 2) <= 0)
				{
					System.Windows.Forms.MessageBox.Show(L.PICTURE_SIZE_TOO_SMALL);
					return false;
				}
				// Entities are taken in draw order, so later entities paint over earlier ones.
				List<Entity> list = new List<Entity>();
				foreach (Entity e in CoreAPI.CurrentDrawing.DrawOrder)
				{
					if(e.Extents.Overlaps(bb))
						list.Add(e);
				}
				{
					PictureGDIPlus pic = new PictureGDIPlus(width, height);
					
					using (Painter g = new PainterGDIPlus(pic))
					{
						
						ImageDumper2 imgd = new ImageDumper2();
						
						System.Drawing.Color topcolor = ColorUtil.RGBToColor(CoreAPI.SystemVariables.RGBGradientTop);
						// The background is the screen gradient top colour. No plot style or
						// transparency applies here.
						imgd.CreateImage(CoreAPI.CurrentDrawing, g, list, bb, margin, topcolor, true, true, false);
					}

					{

						pic.Image.Save(filename);
					}
				
					pic.Dispose();
				}
			}
			catch (Exception)
			{
				// Any failure returns false with no message. Only the size check shows one.
				return false;
			}
			
			return true;
		}
		/// <summary>
		/// The margin applies on both sides. For example, width 10 with margin 5 leaves 0 and is
		/// rejected. Any exception returns false, and the caller reports it.
		/// </summary>
		private bool CreateFile(string filename)
		{
			int margin = (int)PicMargin.Value;
			int width, height;

			string plotstyle = null;

			width = (int)PicWidth.Value;
			height = (int)PicHeight.Value;
			// plotstyle stays null for screen style, and that null selects the direct-painting
			// branches below.
			if(StylePlot.Checked)
				plotstyle = PlotStylesList.Text;
			
			try
			{
				if((width - margin * 2) <= 0 || (height - margin * 2) <= 0)
				{
					System.Windows.Forms.MessageBox.Show(L.PICTURE_SIZE_TOO_SMALL);
					return false;
				}
				List<Entity> list = new List<Entity>();
				// Walking DrawOrder keeps the painting order of the overlapping entities.
				foreach (Entity e in CoreAPI.CurrentDrawing.DrawOrder)
				{
					if(e.Extents.Overlaps(worldrect))
						list.Add(e);
				}
				// Index 0 paints into a GDI+ bitmap. Any other index records an EMF of the same
				// pixel size.
				if(Format.SelectedIndex == 0)
				{
					PictureGDIPlus pic = new PictureGDIPlus(width, height);
					
					using (Painter g = new PainterGDIPlus(pic))
					{
						
						ImageDumper2 imgd = new ImageDumper2();
						// A plot style draws on white or transparent. Screen style uses the
						// gradient top colour.
						if(plotstyle != null)
						{
							// The aggregate wraps the painter with the named plot style. It is
							// disposed right after drawing, before the painter itself.
							using (PlotterAggregate agg = new PlotterAggregate(CoreAPI.CurrentDrawing, g, PlotterAggregate.FindPlotStyleByName(plotstyle), 0xFFFFFF))
								imgd.CreateImage(CoreAPI.CurrentDrawing, agg, list, worldrect, margin, Transparent.Checked ? System.Drawing.Color.Transparent : System.Drawing.Color.White,  true, true, false);
						}
						else
						{
							System.Drawing.Color topcolor = ColorUtil.RGBToColor(CoreAPI.SystemVariables.RGBGradientTop);
							imgd.CreateImage(CoreAPI.CurrentDrawing, g, list, worldrect, margin, Transparent.Checked ? System.Drawing.Color.Transparent : topcolor,  true, true, false);
						}
					}

					{

						// The save runs after the painter's using block has ended, so all drawing
						// is finished by then.
						pic.Image.Save(filename);
					}
				
					pic.Dispose();
				}
				else
				{
					// The EMF branch mirrors the bitmap branch, differing only in the picture and
					// painter types.
					PictureEMF p = new PictureEMF(width, height);
					using (Painter g = new PainterEMF(p))
					{
						
						ImageDumper2 imgd = new ImageDumper2();
						if(plotstyle != null)
						{
							using (PlotterAggregate agg = new PlotterAggregate(CoreAPI.CurrentDrawing, g, PlotterAggregate.FindPlotStyleByName(plotstyle), 0xFFFFFF))
								imgd.CreateImage(CoreAPI.CurrentDrawing, agg, list, worldrect, margin, Transparent.Checked ? System.Drawing.Color.Transparent : System.Drawing.Color.White,  true, true, false);
						}
						else
						{
							System.Drawing.Color topcolor = ColorUtil.RGBToColor(CoreAPI.SystemVariables.RGBGradientTop);
							imgd.CreateImage(CoreAPI.CurrentDrawing, g, list, worldrect, margin, Transparent.Checked ? System.Drawing.Color.Transparent : topcolor,  true, true, false);
						}
					}
					// The save likewise runs after the painter is disposed.
					p.Save(filename);
					p.Dispose();
				}
			}
			catch (Exception)
			{
				return false;
			}
			
			return true;
		}

		private void ClipboardBtn_Click(object sender, EventArgs e)
		{
			// The temp file's extension follows Format, so it matches the type read back below.
			string filename = GetTempFileName();
			
			// When the size check fails, CreateFile has already shown its own message, so the user
			// sees that message and then this one.
			if(!CreateFile(filename))
			{
				System.Windows.Forms.MessageBox.Show(L.FILE_SAVE_ERROR + filename);
				return;
			}
			
			if(Format.SelectedIndex == 0)
			{
				// The bitmap is read back from the file just written and disposed once SetImage
				// returns.
				using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(filename))
					System.Windows.Forms.Clipboard.SetImage(bmp);
			}
			else
			{
				// The metafile is loaded from the temp file and handed to the helper along with
				// this form's handle.
				System.Drawing.Imaging.Metafile f = new System.Drawing.Imaging.Metafile(filename);
				ClipboardMetafileHelper.PutEnhMetafileOnClipboard(this.Handle, f);
			}
			
			// A failed delete is ignored, and the form closes anyway.
			try
			{
				// The delete comes only after the image has been placed on the clipboard.
				File.Delete(filename);
			}
			catch
			{
			}
			
			Close();
		}

		/// <summary>
		/// StylePlot and StyleScreen share groupBox2, so checking either one changes StylePlot. The
		/// list is thus enabled exactly while plot style is chosen.
		/// </summary>
		private void StylePlot_CheckedChanged(object sender, EventArgs e)
		{
			PlotStylesList.Enabled = StylePlot.Checked;
		}

		/// <summary>
		/// Rebuilds the list from CommandPlotPDF2.LoadPlotStyles and selects the entry whose text
		/// equals selectname.
		/// </summary>
		private void FillPlotStylesList(string selectname)
		{
			
			PlotStylesList.Items.Clear();
			
			List<PlotStyle> data = CommandPlotPDF2.LoadPlotStyles();
			foreach (PlotStyle s in data)
			{
				// The items are PlotStyle objects. Their ToString is the text compared below and
				// the PlotStylesList.Text saved on close.
				PlotStylesList.Items.Add(s);
			}
			
			int i = 0;
			foreach (var item in PlotStylesList.Items)
			{
				// The match ignores case. With no match the first entry is chosen, so at least one
				// plot style must exist.
				if(item.ToString().ToUpper() == selectname.ToUpper()) 
				{
					PlotStylesList.SelectedIndex = i;
					return;
				}
				i++;
			}
			
			PlotStylesList.SelectedIndex = 0;
		}

		private void DumpImage2Form_Shown(object sender, EventArgs e)
		{
			// ClipboardBtn is also the AcceptButton, so Enter copies to the clipboard.
			ClipboardBtn.Focus();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DumpImage2Form));
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.PlotStylesList = new System.Windows.Forms.ComboBox();
			this.StyleScreen = new System.Windows.Forms.RadioButton();
			this.StylePlot = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.Format = new System.Windows.Forms.ComboBox();
			this.ClipboardBtn = new System.Windows.Forms.Button();
			this.FileBtn = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.Transparent = new System.Windows.Forms.CheckBox();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.PicMargin = new DALVEREX.DORROTRA.UniEdit();
			this.PicHeight = new DALVEREX.DORROTRA.UniEdit();
			this.PicWidth = new DALVEREX.DORROTRA.UniEdit();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.PlotStylesList);
			this.groupBox2.Controls.Add(this.StyleScreen);
			this.groupBox2.Controls.Add(this.StylePlot);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// PlotStylesList
			// 
			this.PlotStylesList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.PlotStylesList, "PlotStylesList");
			this.PlotStylesList.FormattingEnabled = true;
			this.PlotStylesList.Name = "PlotStylesList";
			// 
			// StyleScreen
			// 
			resources.ApplyResources(this.StyleScreen, "StyleScreen");
			this.StyleScreen.Checked = true;
			this.StyleScreen.Name = "StyleScreen";
			this.StyleScreen.TabStop = true;
			this.StyleScreen.UseVisualStyleBackColor = true;
			// 
			// StylePlot
			// 
			resources.ApplyResources(this.StylePlot, "StylePlot");
			this.StylePlot.Name = "StylePlot";
			this.StylePlot.UseVisualStyleBackColor = true;
			this.StylePlot.CheckedChanged += new System.EventHandler(this.StylePlot_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// Format
			// 
			this.Format.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Format.FormattingEnabled = true;
			this.Format.Items.AddRange(new object[] {
									resources.GetString("Format.Items"),
									resources.GetString("Format.Items1")});
			resources.ApplyResources(this.Format, "Format");
			this.Format.Name = "Format";
			// 
			// ClipboardBtn
			// 
			resources.ApplyResources(this.ClipboardBtn, "ClipboardBtn");
			this.ClipboardBtn.Name = "ClipboardBtn";
			this.ClipboardBtn.UseVisualStyleBackColor = true;
			this.ClipboardBtn.Click += new System.EventHandler(this.ClipboardBtn_Click);
			// 
			// FileBtn
			// 
			resources.ApplyResources(this.FileBtn, "FileBtn");
			this.FileBtn.Name = "FileBtn";
			this.FileBtn.UseVisualStyleBackColor = true;
			this.FileBtn.Click += new System.EventHandler(this.FileBtn_Click);
			// 
			// button3
			// 
			resources.ApplyResources(this.button3, "button3");
			this.button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button3.Name = "button3";
			this.button3.UseVisualStyleBackColor = true;
			// 
			// Transparent
			// 
			resources.ApplyResources(this.Transparent, "Transparent");
			this.Transparent.Name = "Transparent";
			this.Transparent.UseVisualStyleBackColor = true;
			// 
			// PicMargin
			// 
			this.PicMargin.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
			this.PicMargin.DecimalPlaces = 0;
			this.PicMargin.EditValue = 4D;
			resources.ApplyResources(this.PicMargin, "PicMargin");
			this.PicMargin.MaxValue = 5000D;
			this.PicMargin.MaxValueEnabled = true;
			this.PicMargin.MinValue = 4D;
			this.PicMargin.MinValueEnabled = true;
			this.PicMargin.Name = "PicMargin";
			this.PicMargin.TextBackColor = System.Drawing.SystemColors.Window;
			this.PicMargin.Value = 4D;
			// 
			// PicHeight
			// 
			this.PicHeight.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
			this.PicHeight.DecimalPlaces = 0;
			this.PicHeight.EditValue = 4D;
			resources.ApplyResources(this.PicHeight, "PicHeight");
			this.PicHeight.MaxValue = 5000D;
			this.PicHeight.MaxValueEnabled = true;
			this.PicHeight.MinValue = 4D;
			this.PicHeight.MinValueEnabled = true;
			this.PicHeight.Name = "PicHeight";
			this.PicHeight.TextBackColor = System.Drawing.SystemColors.Window;
			this.PicHeight.Value = 4D;
			// 
			// PicWidth
			// 
			this.PicWidth.DecimalMode = DALVEREX.DORROTRA.DecimalMode.LinearUnits;
			this.PicWidth.DecimalPlaces = 0;
			this.PicWidth.EditValue = 4D;
			resources.ApplyResources(this.PicWidth, "PicWidth");
			this.PicWidth.MaxValue = 5000D;
			this.PicWidth.MaxValueEnabled = true;
			this.PicWidth.MinValue = 4D;
			this.PicWidth.MinValueEnabled = true;
			this.PicWidth.Name = "PicWidth";
			this.PicWidth.TextBackColor = System.Drawing.SystemColors.Window;
			this.PicWidth.Value = 4D;
			// 
			// DumpImage2Form
			// 
			this.AcceptButton = this.ClipboardBtn;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button3;
			this.Controls.Add(this.Transparent);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.FileBtn);
			this.Controls.Add(this.ClipboardBtn);
			this.Controls.Add(this.Format);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.PicMargin);
			this.Controls.Add(this.PicHeight);
			this.Controls.Add(this.PicWidth);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DumpImage2Form";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DumpImage2Form_FormClosed);
			this.Load += new System.EventHandler(this.DumpImage2Form_Load);
			this.Shown += new System.EventHandler(this.DumpImage2Form_Shown);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// The dialog's settings in the user configuration.
		/// </summary>
		static class mc_keys
		{
			/// <summary>
			/// These values are stored in the user configuration under the product name. Load reads
			/// them and FormClosed writes them.
			/// </summary>
			public const string PIC_MARGIN = "DumpImageMargin";
			public const string PIC_TRANSP = "DumpImageTransparent";
			public const string PIC_FORMAT = "DumpImageFormat";
			public const string PIC_SCREENVIEW = "DumpImageScreenView";
			public const string PIC_PENTABLE = "DumpImagePenTable";
			public const string PIC_DIR = "DumpImageDirectory";
		}

		/// <summary>
		/// Format index 0 selects these PNG values in FileBtn_Click and GetTempFileName, even
		/// though the constants are named BMP.
		/// </summary>
		const string FILTER_BMP = "PNG-files (*.png)|*.png";
		const string FILTER_EMF = "Metafiles (*.emf)|*.emf";
		const string FILTER_BMP_EXT = ".png";
		const string FILTER_EMF_EXT = ".emf";

		/// <summary>
		/// The dialog's messages; like Lex, texts without a key are empty.
		/// </summary>
		static class L
		{
			public static string FILE_SAVE_ERROR { get { return ""; } }
			public static string PICTURE_SIZE_TOO_SMALL { get { return ""; } }
		}
	}
}
