/*
 * Shows a small fixed dialog with a unit-aware length box and a check box for the nest's common
 * cut. Apply builds the dialog over the given settings, which loads the current minimum length,
 * shows it modally, and returns the Use flag that the OK handler copied from the check box. The OK
 * button writes the length back into the settings and closes with OK; Cancel closes without
 * writing. YesNoConverter turns booleans into one of two translated words and back for property
 * grids.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Microsoft.VisualBasic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.Commands;
using DALVEREX.DORROTRA.Properties;



namespace NestCNSMelbelia
{
  /// <summary>
  /// Boolean converter that shows each value as a translated word and also accepts that word when
  /// text is read back.
  /// </summary>
  class YesNoConverter : BooleanConverter
  {
    /// <summary>
    /// Index 0 holds the text for false and index 1 the text for true.
    /// </summary>
    string[] values = new string[] { T.H304("C6nd0"), T.H304("KrM5zv") };
    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
      if (value is bool && destinationType == typeof(string))
      {
        return Translator.GetString(values[(bool)value ? 1 : 0]);
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }
    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
      // Text is compared with the translated words; anything else goes to the base boolean
      // parsing.
      string s = value as string;

      // Both words are translated at call time; text that matches neither goes to the base boolean
      // parsing.
      if (Translator.GetString(values[0]) == s)
        return false;
      if (Translator.GetString(values[1]) == s)
        return true;

      return base.ConvertFrom(context, culture, value);
    }
  }

  /// <summary>
  /// Dialog that edits the minimum common-cut length and whether common cut is used.
  /// </summary>
  public class NestCommonCutSettingsForm : Form
  {
    NestSettings settings;
    /// <summary>
    /// Set only by the OK handler.
    /// </summary>
    public bool Use;

    private System.ComponentModel.IContainer components = null;
    private UniEdit MinLength;
    private Button button1;
    private Button button2;
    private CheckBox checkBox1;

    public NestCommonCutSettingsForm(NestSettings settings)
    {
      InitializeComponent();
      this.settings = settings;
      // The editor shows the stored minimum length, which it holds in millimetres according to its
      // ValueUnit.
      MinLength.Value = settings.CommonCut.MinLength;
      // Use is always false here, so the box always opens unchecked.
      checkBox1.Checked = this.Use;
    }
    /// <summary>
    /// Returns true only if OK was pressed with the box checked; the minimum length is written to
    /// the settings whenever OK is pressed.
    /// </summary>
    public static bool Apply(NestSettings settings)
    {
      using (NestCommonCutSettingsForm f = new NestCommonCutSettingsForm(settings))
      {
        // The using block disposes the form only after Use has been read.
        if (f.ShowDialog() == DialogResult.OK)
        {
          return f.Use;
        }
      }
      return false;
    }
    /// <summary>
    /// Enter reaches this handler too, since the button is the form's AcceptButton, and the OK
    /// result closes the form only after its Click handlers have run.
    /// </summary>
    private void button1_Click(object sender, EventArgs e)
    {
      // Settings are written only on OK; cancelling leaves them unchanged.
      this.settings.CommonCut.MinLength = this.MinLength.Value;
      this.Use = checkBox1.Checked;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// MinLength edits in millimetres with two decimals, or in inches with three for US units, and
    /// is configured with a minimum of zero.
    /// </summary>
    private void InitializeComponent()
    {
      this.MinLength = new UniEdit();
      this.button1 = new Button();
      this.button2 = new Button();
      this.checkBox1 = new CheckBox();
      this.SuspendLayout();
      // 
      // MinLength
      // 
      this.MinLength.DecimalPlaces = 2;
      this.MinLength.DefaultColor = Color.Blue;
      this.MinLength.EditUnit = UnitType.Millimeter;
      this.MinLength.EditValue = 0D;
      this.MinLength.FixedDecimals = true;
      this.MinLength.Location = new Point(13, 4);
      this.MinLength.Margin = new Padding(4, 5, 4, 5);
      this.MinLength.MinValue = 0D;
      this.MinLength.MinValueEnabled = true;
      this.MinLength.Name = "MinLength";
      this.MinLength.Size = new Size(111, 33);
      this.MinLength.SymbolText = "";
      this.MinLength.TabIndex = 191;
      this.MinLength.TextBackColor = SystemColors.Window;
      this.MinLength.USDecimalPlaces = 3;
      this.MinLength.USEditUnit = UnitType.Inch;
      this.MinLength.ValueUnit = UnitType.Millimeter;
      // 
      // button1
      // 
      this.button1.DialogResult = DialogResult.OK;
      this.button1.Location = new Point(38, 71);
      this.button1.Name = "button1";
      this.button1.Size = new Size(75, 23);
      this.button1.TabIndex = 193;
      this.button1.Text = "";
      this.button1.UseVisualStyleBackColor = true;
      this.button1.Click += new EventHandler(this.button1_Click);
      // 
      // button2
      // 
      this.button2.DialogResult = DialogResult.Cancel;
      this.button2.Location = new Point(120, 70);
      this.button2.Name = "button2";
      this.button2.Size = new Size(75, 23);
      this.button2.TabIndex = 194;
      this.button2.Text = "";
      this.button2.UseVisualStyleBackColor = true;
      // 
      // checkBox1
      // 
      this.checkBox1.AutoSize = true;
      this.checkBox1.Location = new Point(13, 45);
      this.checkBox1.Name = "checkBox1";
      this.checkBox1.Size = new Size(145, 17);
      this.checkBox1.TabIndex = 195;
      this.checkBox1.Text = "";
      this.checkBox1.UseVisualStyleBackColor = true;
      // 
      // NestCommonCutSettingsForm
      // 
      this.AcceptButton = this.button1;
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.CancelButton = this.button2;
      this.ClientSize = new Size(233, 103);
      this.Controls.Add(this.checkBox1);
      this.Controls.Add(this.button2);
      this.Controls.Add(this.button1);
      this.Controls.Add(this.MinLength);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "NestCommonCutSettingsForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
