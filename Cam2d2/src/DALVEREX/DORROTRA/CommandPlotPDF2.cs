/*
 * Shows a modal dialog for paper size, orientation, plot area, scale and plot style, then renders
 * the current drawing into a PDF in the data folder and opens it with the shell. Execute drives
 * the flow: after OK, CreatePDF builds a PDF painter, asks GetAreaToPlot for world extents, fits
 * them onto the page with CenterRectInRect and draws plottable entities through a plot-style
 * aggregate. The plot style list is loaded from and saved to an XML file, with two built-in styles
 * forced into it, and the add, edit and delete buttons keep that list and the combo box in step.
 * Dialog choices are read from user settings in the constructor and Shown, and written back when
 * the form closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;

using Turtle;
using DALVEREX.Genamo;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;    

namespace DALVEREX.DORROTRA
{
    public class CommandPlotPDF2 : Form, IUserCommand
    {
        private System.ComponentModel.IContainer components;
        private Button button1;
        private Button button3;
        private Button button9;
        private Button button7;
        private Button button8;
        internal ComboBox PlotStylesList;
        private Label label3;
        private ComboBox ScaleCombo;

    /// <summary>
    /// Supplies the command's display name and the fixed id "plotpdf2"; the shortcut argument is
    /// left untouched.
    /// </summary>
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.Plot;
      unique_id = "plotpdf2";
    }

    /// <summary>
    /// Nothing is plotted unless the dialog returns OK, and a null file name from CreatePDF,
    /// meaning no plot area was produced, ends the command quietly.
    /// </summary>
    public void Execute()
    {
      try
      {
        if (ShowDialog() != DialogResult.OK)
          return;

        PlotStyle plotstyle = FindPlotStyle(this.PlotStylesList.Text);
        string fname = CreatePDF(plotstyle);
        if (fname == null) return;

        // Process.Start on a file path opens the PDF with whatever program the shell associates
        // with that file type.
        System.Diagnostics.Process.Start(fname);
      }
        catch (Exception )
        {
            // Any exception from the dialog, the PDF creation or the launch lands here and gets
            // this same fixed message.
            MessageBox.Show(Program.MainForm, "No printer was found on this system.\nPlease open a drawing while a printer is connected to this system\n and try again.");
        }
    }
    
    /// <summary>
    /// Scale list entry: Name is what the combo box shows through ToString, and Factor multiplies
    /// the paper's millimetre size to get the world area of a quick plot.
    /// </summary>
    private class PlotScale
    {
      public readonly string Name;
      public readonly double Factor;
      public PlotScale(string name, double factor)
      {
        Name = name;
        Factor = factor;
      }
      public override string ToString()
      {
        return Name;
      }
    }

    ComboBox PaperSize;
    RadioButton Portrait;
    Label label1;
    RadioButton Landscape;
    Label label2;
    ComboBox Method;

    /// <summary>
    /// Plot styles in the order shown in PlotStylesList; after LoadPlotStyles, index 0 is the
    /// built-in default style.
    /// </summary>
    internal List<PlotStyle> plotstyles = new List<PlotStyle>();

    /// <summary>
    /// Items must be added before any SelectedIndex is assigned, because assigning an index outside
    /// the current item list throws.
    /// </summary>
    public CommandPlotPDF2()
    {
      InitializeComponent();
      Translator.TranslateForm(this, true);

      PaperSize.Items.Add("A0 (841X1189)");
      PaperSize.Items.Add("A1 (594X841)");
      PaperSize.Items.Add("A2 (420X594)");
      PaperSize.Items.Add("A3 (297X420)");
      // i keeps A4's position, 4, as the default paper.
      int i = PaperSize.Items.Add("A4 (210X297)");
      PaperSize.Items.Add("A5 (148X210)");
      PaperSize.Items.Add("Letter (279mm X 216mm)");
      PaperSize.Items.Add("Legal  (356mm X 216mm)");
      PaperSize.SelectedIndex = 4;
      Method.SelectedIndex = 1; // extents

      plotstyles = LoadPlotStyles();

      ScaleCombo.Items.Clear();

      ScaleCombo.Items.Add(new PlotScale("1mm equals 1m", 0.001));
      ScaleCombo.Items.Add(new PlotScale("2mm equals 1m", 0.002));
      ScaleCombo.Items.Add(new PlotScale("5mm equals 1m", 0.005));
      ScaleCombo.Items.Add(new PlotScale("1cm equals 1m", 0.01));
      ScaleCombo.Items.Add(new PlotScale("2cm equals 1m", 0.02));
      ScaleCombo.Items.Add(new PlotScale("5cm equals 1m", 0.05));
      ScaleCombo.Items.Add(new PlotScale("10cm equals 1m", 0.1));
      ScaleCombo.Items.Add(new PlotScale("20cm equals 1m", 0.2));
      ScaleCombo.Items.Add(new PlotScale("50cm equals 1m", 0.5));
      // index1 is the position of the factor 1 entry, 9, used as the fallback scale.
      int index1 = ScaleCombo.Items.Add(new PlotScale("1m equals 1m", 1));
      ScaleCombo.Items.Add(new PlotScale("2m equals 1m", 2));
      ScaleCombo.Items.Add(new PlotScale("5m equals 1m", 5));
      ScaleCombo.Items.Add(new PlotScale("10m equals 1m", 10));
      ScaleCombo.Items.Add(new PlotScale("20m equals 1m", 20));
      ScaleCombo.Items.Add(new PlotScale("50m equals 1m", 50));
      ScaleCombo.Items.Add(new PlotScale("100m equals 1m", 100));
      ScaleCombo.Items.Add(new PlotScale("200m equals 1m", 200));
      ScaleCombo.Items.Add(new PlotScale("500m equals 1m", 500));
      ScaleCombo.Items.Add(new PlotScale("1000m equals 1m", 1000));

      using (UserConfig rc = new UserConfig(AppSettings.SettingsFile, false, false))
      {
        int scaleindex  = rc.Int("PlotScale", index1);
        int papersize   = rc.Int("PlotPaperSize", i);
                            rc.String("PlotStyle", "Black and white");
        Landscape.Checked = rc.Bool("PlotLandscape", false);
        // Out-of-range stored indices fall back to factor 1 and A4, since assigning them to
        // SelectedIndex would throw.
        if (scaleindex < 0 || scaleindex >= ScaleCombo.Items.Count) scaleindex = index1;
        if (papersize < 0 || papersize >= PaperSize.Items.Count) papersize = i;

        ScaleCombo.SelectedIndex = scaleindex;
        PaperSize.SelectedIndex = papersize;
      }
      // Scale only applies to quick plot (Method index 4); Method starts at 1, so the combo starts
      // disabled and Method_SelectionChangeCommitted toggles it.
      ScaleCombo.Enabled = false;
    }

    /// <summary>
    /// Fits tofit inside frame, centred, with one uniform scale so neither direction overflows. tw
    /// and th are clamped to at least 1 so a zero-size area cannot divide by zero. a1 and a2 are
    /// the room left after borderpixels on each side divided by the content size, and the smaller
    /// wins. Example: frame 2100 x 2970, border 0, content 100 x 50 gives a1 = 21 and a2 = 59.4, so
    /// the scale is 21 and the content spans the full width.
    /// </summary>
    static Transform2 CenterRectInRect(DALVEREX.Genamo.Extents2d frame, int borderpixels, DALVEREX.Genamo.Extents2d tofit)
    {
        const double m = 1;
        double tw = Math.Max(m, tofit.Width), th = Math.Max(m, tofit.Height);
        double a1 = (frame.Width - borderpixels * 2) / tw, a2 = (frame.Height - borderpixels * 2) / th;
        Transform2 transform =
            Transform2.Translate(frame.Center.X - tofit.Center.X, frame.Center.Y - tofit.Center.Y)
            * Transform2.Translate(-frame.Center.x, -frame.Center.y) * Transform2.Scale(Math.Min(a1, a2)) * Transform2.Translate(frame.Center.x, frame.Center.y);
        
        return transform;
    }

    /// <summary>
    /// Walks DrawOrder so later entities paint over earlier ones; a null worldextents draws every
    /// plottable entity, otherwise only those whose extents overlap the area are drawn.
    /// </summary>
    private void DrawEntitiesTo(Painter painter, DALVEREX.Genamo.Extents2d worldextents)
    {
      RegenData rd = new RegenData(CoreAPI.CurrentDrawing, painter);
      
      foreach (Entity ent in CoreAPI.CurrentDrawing.DrawOrder)
      {
          if (IsPlottable(ent))
          {
              if (worldextents == null || ent.Extents.Overlaps(worldextents))
                  ent.DirectDraw(painter, rd, DirectDrawMode.Plot, CoreAPI.CurrentDrawing);
          }
      }
    }

    private string CreatePDF(PlotStyle ps)
    {
      // The output always goes to the same plot.pdf, so an earlier plot is deleted first and
      // replaced each time.
      string fname = CoreAPI.PathData + @"\plot.pdf";
      if (System.IO.File.Exists(fname)) System.IO.File.Delete(fname);

      PaperSize paper = GetPaperType();

      using (PainterPDF painter = new PainterPDF(fname, paper, Landscape.Checked))
      {
        using (SoftPicture background = new SoftPicture(1, 1))
        {
            background.SetPixel(-1, -1, 0x00FFFFFF); // any nondrawn pixel gets drawing default color (white)

            painter.DrawPicture(background, 0, 0);
        }

        // Everything is drawn through the aggregate, which wraps the PDF painter with the chosen
        // plot style and a white colour value; returning null from inside these using blocks still
        // disposes the plotter and the painter.
        using (PlotterAggregate plotter = new PlotterAggregate(CoreAPI.CurrentDrawing, painter, ps, 0x00FFFFFF))
        {
            // Area picking happens here, after the PDF painter exists, so cancelling a pick makes
            // CreatePDF return null.
            DALVEREX.Genamo.Extents2d worldextents = GetAreaToPlot();
            if (worldextents == null) { return null; }
            DALVEREX.Genamo.Extents2d worldextents_copy = new DALVEREX.Genamo.Extents2d(worldextents);

            if (worldextents == null) return null;

            // Pixels per millimetre turn the paper size into the plotter's pixel frame; for
            // example at 10 pixels per millimetre A4 portrait becomes a 2100 x 2970 frame.
            plotter.MillimetersToPixels(1, 1, out double pixelspermillimeter_w, out double pixelspermillimeter_h);
            Turtle.Transform2.Stretch(pixelspermillimeter_w, pixelspermillimeter_h);

                SizeF paper_size = GetPaperSize();
                // Border 0 lets the fitted area touch the paper edge in its limiting direction.
                plotter.Transform = CenterRectInRect(new DALVEREX.Genamo.Extents2d(0, 0, paper_size.Width * pixelspermillimeter_w, paper_size.Height * pixelspermillimeter_h), 0, worldextents);

                RegenData rd = new RegenData(CoreAPI.CurrentDrawing);

                DrawEntitiesTo(plotter, worldextents_copy);
            }
        }
      return fname;
    }

    /// <summary>
    /// Maps the PaperSize combo position to the library's paper type; index 4 and any unlisted
    /// value fall through to A4.
    /// </summary>
    private PaperSize GetPaperType()
    {
        switch (PaperSize.SelectedIndex)
        {
            case 0: return Turtle.PaperSize.A0;
            case 1: return Turtle.PaperSize.A1;
            case 2: return Turtle.PaperSize.A2;
            case 3: return Turtle.PaperSize.A3;
            case 5: return Turtle.PaperSize.A5;
            case 6: return Turtle.PaperSize.Letter;
            case 7: return Turtle.PaperSize.Legal;
        }
        return Turtle.PaperSize.A4;
    }

    /// <summary>
    /// Returns the paper size in millimetres as width by height for portrait, swapped for
    /// landscape; for example A3 in landscape gives 420 x 297.
    /// </summary>
    private SizeF GetPaperSize()
    {
      SizeF sz;
      switch (PaperSize.SelectedIndex)
      {
        case 0: sz = new SizeF(841, 1189); break;
        case 1: sz = new SizeF(594, 841); break;
        case 2: sz = new SizeF(420, 594); break;
        case 3: sz = new SizeF(297, 420); break;
        case 4: sz = new SizeF(210, 297); break;
        case 5: sz = new SizeF(148, 210); break;
        case 6: sz = new SizeF(216, 279); break;
        case 7: sz = new SizeF(216, 356); break;
        default: sz = new SizeF(210, 294); break;
      }
      
      if (Landscape.Checked)
      {
        float f = sz.Width; sz.Width = sz.Height; sz.Height = f;
      }

      return sz;
    }


    /// <summary>
    /// Entities with no layer, or a layer node without data, are plotted; otherwise the layer must
    /// be both marked for plotting and visible.
    /// </summary>
    private bool IsPlottable(Entity ent)
    {
      DALVEREX.Genamo.LinkListNode<Layer> layer = ent.Layer;
      if (layer == null || layer.Data == null) return true;
      if (layer.Data.Plot && layer.Data.Visible) return true;
      return false;
    }

    /// <summary>
    /// Returns world extents for the Method choice, or null when the user cancels a point pick or
    /// Method has no matching case; CreatePDF then writes no file.
    /// </summary>
    private DALVEREX.Genamo.Extents2d GetAreaToPlot()
    {
      DALVEREX.Genamo.Extents2d ext = new DALVEREX.Genamo.Extents2d();

      // Method positions: 0 the visible world rectangle, 1 the union of all plottable entity
      // extents, 2 the drawing limits, 3 a rectangle picked by two corners, 4 a paper-sized
      // quick-plot window.
      switch (Method.SelectedIndex)
      {
        case 0: ext = DirectDrawUtil.VisibleWorldRect(CoreAPI.CurrentDrawing); break;
        case 1:
          foreach (Entity entity in CoreAPI.CurrentDrawing.DrawOrder)
          {
            if (IsPlottable(entity))
              ext.Append(entity.Extents);
          }
          break;
          case 2: return new DALVEREX.Genamo.Extents2d(CoreAPI.CurrentDrawing.Variables.Limit1, CoreAPI.CurrentDrawing.Variables.Limit2);
        case 3:
        {
          UserConfig rc;
          DALVEREX.Genamo.Point2d point1, point2;
          // Corners from the previous window pick are reloaded and passed to the point prompts.
          using (rc = new UserConfig(AppSettings.SettingsFile, false, false))
          {
            point1 = new DALVEREX.Genamo.Point2d(rc.Real("PlotRow1X", 0), rc.Real("PlotRow1Y", 0));
            point2 = new DALVEREX.Genamo.Point2d(rc.Real("PlotRow2X", 127), rc.Real("PlotRow2Y", 127));
          }

          DALVEREX.Genamo.Point2d pt1, pt2;
          if (CoreAPI.GetPoint(out pt1, point1, LTF.SpecifyPoint, null, null, GetPointFlags.SetLastPoint)
            == InputResult.Cancel)
            return null;
          // While the opposite corner is picked, a rubber-band rectangle runs from the first
          // corner to the cursor.
          if (CoreAPI.GetPoint(out pt2, null, LTF.SpecifyOppositeCorner, s => s.DrawWorldRectangle(pt1.x, pt1.y, s.TrackingPoint.x, s.TrackingPoint.y), point2) == InputResult.Cancel)
            return null;
          ext = new DALVEREX.Genamo.Extents2d(pt1, pt2);
          // The accepted corners are stored so the next window plot offers them again.
          using (rc = new UserConfig(AppSettings.SettingsFile, false, false))
          {
            rc["PlotRow1X"] = pt1.x; rc["PlotRow1Y"] = pt1.y;
            rc["PlotRow2X"] = pt2.x; rc["PlotRow2Y"] = pt2.y;
          }
        }
        break;
        case 4: // quick plot
        {
          SizeF papersize = GetPaperSize();

          // The window is the paper size times the scale factor; for example A4 portrait at factor
          // 100 is 21000 x 29700, and a pick at (0, 0) gives extents from (-10500, -14850) to
          // (10500, 14850).
          double scale = ((PlotScale)ScaleCombo.SelectedItem).Factor;
          papersize.Width *= (float)scale;
          papersize.Height *= (float)scale;
            // Any result other than OK aborts; while picking, the tracker previews the paper-sized
            // window centred on the cursor.
            if (CoreAPI.GetPoint(out DALVEREX.Genamo.Point2d pt1, null, LTF.SpecifyPoint,
                delegate (XORDrawer tracker)
                {
                    DALVEREX.Genamo.Point2d tp = tracker.TrackingPoint;
                    tracker.DrawWorldRectangle(
                      tp.x - papersize.Width / 2d, tp.y - papersize.Height / 2d,
                      tp.x + papersize.Width / 2d, tp.y + papersize.Height / 2d);
                }
                ,
                null, GetPointFlags.SetLastPoint) != InputResult.OK) return null;
          
          ext = new DALVEREX.Genamo.Extents2d(pt1.x - papersize.Width / 2d, pt1.y - papersize.Height / 2d,
            pt1.x + papersize.Width / 2d, pt1.y + papersize.Height / 2d);
        }
        break;
        default: return null;        
      }

      return ext;
    }


    /// <summary>
    /// Setting DialogResult closes the modal dialog and makes ShowDialog in Execute return OK.
    /// </summary>
    private void button1_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.OK;
    }


    /// <summary>
    /// Closes the dialog with Cancel, so Execute returns without plotting.
    /// </summary>
    private void button3_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
    }

        [DllImport("shell32.dll", EntryPoint = "ShellExecute")]
        private static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, ShowCommands nShowCmd);

        /// <summary>
        /// Win32 show-window values for ShellExecute's last argument; several names share a value,
        /// such as SW_NORMAL and SW_SHOWNORMAL both being 1.
        /// </summary>
        public enum ShowCommands : int
        {
            SW_HIDE = 0,
            SW_SHOWNORMAL = 1,
            SW_NORMAL = 1,
            SW_SHOWMINIMIZED = 2,
            SW_SHOWMAXIMIZED = 3,
            SW_MAXIMIZE = 3,
            SW_SHOWNOACTIVATE = 4,
            SW_SHOW = 5,
            SW_MINIMIZE = 6,
            SW_SHOWMINNOACTIVE = 7,
            SW_SHOWNA = 8,
            SW_RESTORE = 9,
            SW_SHOWDEFAULT = 10,
            SW_FORCEMINIMIZE = 11,
            SW_MAX = 11
        }



        /// <summary>
        /// Reads the saved style list, then forces the built-in styles into it: entry 0 is always
        /// replaced by the default style, and the first report style found is replaced by the
        /// built-in report style, or one is inserted at index 1 if none exists. Example: saved [A,
        /// C] becomes [Default, Report, C], and saved [A, B(report), C] also becomes [Default,
        /// Report, C]. With no file or an empty list the result is just the two built-ins.
        /// </summary>
        public static List<PlotStyle> LoadPlotStyles()
    {
      XmlSerializer serializer = new XmlSerializer(typeof(List<PlotStyle>));

      string fname = CoreAPI.PathData + AppSettings.PlotStyleFile;

      List<PlotStyle> list = new List<PlotStyle>();

      if (System.IO.File.Exists(fname))
      {
        StreamReader sr = System.IO.File.OpenText(fname);
        list = serializer.Deserialize(sr) as List<PlotStyle>;
        sr.Close();
      }

      PlotStyle ps_normal = new PlotStyle(LTF.Default + " "+LTF.Plotstyles, false);
      PlotStyle ps_report = new PlotStyle(LTF.Report + " " + LTF.Plotstyles, true);

      if (list.Count <= 0)
      {
        list.Add(ps_normal);
        list.Add(ps_report);
      }
      else
      {
        list[0] = ps_normal;
        int report_index = -1;
        for (int i = 0; i < list.Count; ++i)
        {
          if (list[i].IsReportStyle)
          {
            report_index = i;
            break;
          }
        }
        
        if(report_index < 0)
        {
          list.Insert(1, ps_report);
        }
        else
        {
          list[report_index] = ps_report;
        }
      }

      return list;
    }


    /// <summary>
    /// Overwrites the style file with the whole plotstyles list; the writer is closed in finally
    /// even when serialization throws.
    /// </summary>
    internal void SavePlotStyles()
    {
      XmlSerializer serializer = new XmlSerializer(typeof(List<PlotStyle>));
      StreamWriter sw = System.IO.File.CreateText(CoreAPI.PathData + AppSettings.PlotStyleFile);
      try{
        serializer.Serialize(sw, plotstyles);
      }
      finally
      {
        sw.Close();
      }
    }

    /// <summary>
    /// Rebuilds the combo from plotstyles and selects the entry whose text matches selectname
    /// ignoring case, or the first entry if none does; a null selectname means the current combo
    /// text, read before the items are cleared.
    /// </summary>
    private void FillPlotStylesList(string selectname)
    {
      if (selectname == null) selectname = PlotStylesList.Text;
      PlotStylesList.Items.Clear();
      int index = 0;

      foreach (PlotStyle ps in plotstyles)
      {
        PlotStylesList.Items.Add(ps);
      }

      index = 0;
      foreach (object s in PlotStylesList.Items)
      {
        if (s.ToString().ToUpper() == selectname.ToUpper())
        {
          PlotStylesList.SelectedIndex = index;
          return;
        }
        ++index;
      }
      PlotStylesList.SelectedIndex = 0;
    }

    /// <summary>
    /// Runs after the constructor when the form first appears: restores the last used style by name
    /// and picks a starting scale.
    /// </summary>
    private void CommandPlotPDF_Shown(object sender, EventArgs e)
    {
      string selectname = null;
      using (UserConfig rc = new UserConfig(AppSettings.SettingsFile, false, false))
        selectname = rc.String("PlotStyle", "Black and White");

      FillPlotStylesList(selectname);

      SetAutoScale();
    }

    /// <summary>
    /// Picks the smallest listed scale factor large enough for the visible model-space entities to
    /// fit the current paper. fact is the larger of extent width over paper width and extent height
    /// over paper height, after the extents are offset by 10. Values below the first or above the
    /// last factor clamp to the ends; otherwise the loop takes an equal factor or the first one
    /// above fact. Example: extents 5000 x 3000 on A4 portrait give 23.8 and 10.1, so fact 23.8
    /// selects 50. With no valid extents fact stays 1.
    /// </summary>
    private void SetAutoScale()
    {
        if (CoreAPI.CurrentDrawing == null) return;

      DALVEREX.Genamo.Extents2d ext = new DALVEREX.Genamo.Extents2d();
      foreach (Entity entity in CoreAPI.CurrentDrawing.ModelSpace.Data.Entities)
      {
        if (entity.Layer.Data.Visible)
          ext.Append(entity.Extents);
      }

      double fact = 1;
      
      if (ext.Valid)
      {
        ext.Offset(10);

        SizeF size = GetPaperSize();
        fact = Math.Max(ext.Width / size.Width, ext.Height / size.Height);
      }

      if (fact < ((PlotScale)ScaleCombo.Items[0]).Factor)
      {
        ScaleCombo.SelectedIndex = 0;
        return;
      }

      if (fact > ((PlotScale)ScaleCombo.Items[ScaleCombo.Items.Count - 1]).Factor)
      {
        ScaleCombo.SelectedIndex = ScaleCombo.Items.Count - 1;
        return;
      }

      for (int i = 0; i < ScaleCombo.Items.Count; ++i)
      {
        double f = ((PlotScale)ScaleCombo.Items[i]).Factor;
        if (DALVEREX.Genamo.Calc.Equals(fact, f) 
          || (i > 0 && fact <= 1.001 && fact < f) 
          || (fact > 1.001 && fact < f))
        {
          ScaleCombo.SelectedIndex = i;
          break;
        }
      }
    }

    /// <summary>
    /// Edits a copy of the selected style, so cancelling changes nothing, and the first two list
    /// positions open read-only. On OK every style whose name matches the combo text, ignoring
    /// case, is replaced with the edited copy and the file is saved.
    /// </summary>
    private void button8_Click(object sender, EventArgs e)
    {
      using (PlotStyleForm dlg = new PlotStyleForm(this))
      {
        PlotStyle ps = FindPlotStyle(PlotStylesList.Text);
        if (ps == null){
          MessageBox.Show(LTF.NotPossible);
          return;
        }
        dlg.PlotStyle = new PlotStyle(ps);
        dlg.ReadOnly = PlotStylesList.SelectedIndex <= 1;
        dlg.Caption = LTF.PlotStyle + @" - " + PlotStylesList.Text;
        if (dlg.ShowDialog() == DialogResult.OK)
        {
          string name = PlotStylesList.Text.ToUpper();
          for (int i = 0; i < plotstyles.Count; ++i)
          {
            if (plotstyles[i].Name.ToUpper() == name)
            {
              plotstyles[i] = dlg.PlotStyle;
            }
          }
          SavePlotStyles();
        }
      }
    }


    /// <summary>
    /// Case-insensitive linear search by Name; returns null when nothing matches.
    /// </summary>
    private PlotStyle FindPlotStyle(string name)
    {
      foreach (PlotStyle p1 in plotstyles)
        if (p1.Name.ToUpper() == name.ToUpper())
          return p1;

      return null;
    }
    /// <summary>
    /// Prompts for a name until the user cancels. A name already in the list, compared after
    /// trimming and ignoring case, ends the command; an invalid name or the placeholder name shows
    /// an error and prompts again. An accepted name creates a copy of the selected style, adds it
    /// to both the combo and plotstyles, selects it and saves.
    /// </summary>
    private void button7_Click(object sender, EventArgs e)
    {
      string newname = AppSettings.NoName;

      while(InputStringForm.Show(LTF.Name, AppSettings.NoName, ref newname, true, false, false))
      {
        newname = newname.Trim();
        for (int i = 0; i < PlotStylesList.Items.Count; ++i)
        {
          if ((PlotStylesList.Items[i] as PlotStyle).Name.ToUpper() == newname.ToUpper())
          {
            MessageBox.Show(LTF.NameAlreadyExists);
            return;
          }
        }
        if (!CoreUtil.ValidateObjectName(ref newname) || newname == AppSettings.NoName)
        {
          MessageBox.Show(LTF.InvalidValue);
        }
        else
        {
          PlotStyle ps = PlotStylesList.SelectedItem as PlotStyle;
          if (ps == null) return;
          PlotStyle ps1 = new PlotStyle(ps);
          ps1.Name = newname;
          PlotStylesList.Items.Add(ps1);
          plotstyles.Add(ps1);
          PlotStylesList.SelectedItem = ps1;
          SavePlotStyles();
          break;
        }
      }
    }

    /// <summary>
    /// Position 0, the default style, cannot be deleted, and the same check refuses when nothing is
    /// selected (-1). After removal FillPlotStylesList(null) looks for the deleted style's name,
    /// finds nothing, and so selects the first entry.
    /// </summary>
    private void button9_Click(object sender, EventArgs e)
    {
      if (PlotStylesList.SelectedIndex <= 0)
      {
        MessageBox.Show(LTF.NotPossible);
        return;
      }

      PlotStyle ps = PlotStylesList.SelectedItem as PlotStyle;
      if (DialogResult.No == MessageBox.Show(LTF.AreYouSure, LTF.Delete, MessageBoxButtons.YesNo))
        return;

      plotstyles.Remove(ps);
      SavePlotStyles();

      FillPlotStylesList(null);
    }

    private void Method_SelectionChangeCommitted(object sender, EventArgs e)
    {
      // Scale is used only by quick plot, Method index 4.
      ScaleCombo.Enabled = (Method.SelectedIndex == 4);
    }

    /// <summary>
    /// Runs on every close, OK or cancel, storing the choices that the constructor and Shown read
    /// back.
    /// </summary>
    private void CommandPlotPDF_FormClosed(object sender, FormClosedEventArgs e)
    {
        using (UserConfig rc = new UserConfig(AppSettings.SettingsFile, false, false))
        {
            rc["PlotScale"] = ScaleCombo.SelectedIndex;
            rc["PlotPaperSize"] = PaperSize.SelectedIndex;
            rc["PlotStyle"] = PlotStylesList.Text;
            rc["PlotLandscape"] = Landscape.Checked;
        }
    }

    /// <summary>
    /// Portrait's CheckedChanged fires both when it becomes checked and when it becomes unchecked,
    /// so this one handler recomputes the scale for the swapped paper size.
    /// </summary>
    private void Portrait_CheckedChanged(object sender, EventArgs e)
    {
      SetAutoScale();
    }
    #region Windows Form Designer generated code

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Method's five items come from resources in the order GetAreaToPlot's switch depends on;
    /// button1 is the accept button and button3 the cancel button, which also carries
    /// DialogResult.Cancel.
    /// </summary>
    private void InitializeComponent()
    {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommandPlotPDF2));
            this.PaperSize = new System.Windows.Forms.ComboBox();
            this.Portrait = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.Landscape = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.Method = new System.Windows.Forms.ComboBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button9 = new System.Windows.Forms.Button();
            this.button7 = new System.Windows.Forms.Button();
            this.button8 = new System.Windows.Forms.Button();
            this.PlotStylesList = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.ScaleCombo = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // PaperSize
            // 
            this.PaperSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PaperSize.FormattingEnabled = true;
            resources.ApplyResources(this.PaperSize, "PaperSize");
            this.PaperSize.Name = "PaperSize";
            // 
            // Portrait
            // 
            resources.ApplyResources(this.Portrait, "Portrait");
            this.Portrait.Checked = true;
            this.Portrait.Name = "Portrait";
            this.Portrait.TabStop = true;
            this.Portrait.UseVisualStyleBackColor = true;
            this.Portrait.CheckedChanged += new System.EventHandler(this.Portrait_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // Landscape
            // 
            resources.ApplyResources(this.Landscape, "Landscape");
            this.Landscape.Name = "Landscape";
            this.Landscape.TabStop = true;
            this.Landscape.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // Method
            // 
            this.Method.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Method.FormattingEnabled = true;
            this.Method.Items.AddRange(new object[] {
            resources.GetString("Method.Items"),
            resources.GetString("Method.Items1"),
            resources.GetString("Method.Items2"),
            resources.GetString("Method.Items3"),
            resources.GetString("Method.Items4")});
            resources.ApplyResources(this.Method, "Method");
            this.Method.Name = "Method";
            this.Method.SelectionChangeCommitted += new System.EventHandler(this.Method_SelectionChangeCommitted);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button3
            // 
            this.button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button9
            // 
            this.button9.Image = StdBtnIcons.Remove;
            resources.ApplyResources(this.button9, "button9");
            this.button9.Name = "button9";
            this.button9.UseVisualStyleBackColor = true;
            this.button9.Click += new System.EventHandler(this.button9_Click);
            // 
            // button7
            // 
            this.button7.Image = StdBtnIcons.Add;
            resources.ApplyResources(this.button7, "button7");
            this.button7.Name = "button7";
            this.button7.UseVisualStyleBackColor = true;
            this.button7.Click += new System.EventHandler(this.button7_Click);
            // 
            // button8
            // 
            this.button8.Image = StdBtnIcons.Ellipsis;
            resources.ApplyResources(this.button8, "button8");
            this.button8.Name = "button8";
            this.button8.UseVisualStyleBackColor = true;
            this.button8.Click += new System.EventHandler(this.button8_Click);
            // 
            // PlotStylesList
            // 
            this.PlotStylesList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PlotStylesList.FormattingEnabled = true;
            resources.ApplyResources(this.PlotStylesList, "PlotStylesList");
            this.PlotStylesList.Name = "PlotStylesList";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // ScaleCombo
            // 
            this.ScaleCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ScaleCombo.FormattingEnabled = true;
            resources.ApplyResources(this.ScaleCombo, "ScaleCombo");
            this.ScaleCombo.Name = "ScaleCombo";
            // 
            // CommandPlotPDF2
            // 
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button3;
            this.Controls.Add(this.ScaleCombo);
            this.Controls.Add(this.PlotStylesList);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.button9);
            this.Controls.Add(this.button7);
            this.Controls.Add(this.button8);
            this.Controls.Add(this.Method);
            this.Controls.Add(this.PaperSize);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.Landscape);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Portrait);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommandPlotPDF2";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CommandPlotPDF_FormClosed);
            this.Shown += new System.EventHandler(this.CommandPlotPDF_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

    }

    #endregion
  }
}
