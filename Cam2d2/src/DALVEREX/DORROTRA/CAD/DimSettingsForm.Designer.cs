namespace DALVEREX.DORROTRA.CAD
{
    partial class DimSettingsForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( DimSettingsForm ) );
            this.LineColorPanel = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.TextColorPanel = new System.Windows.Forms.Panel();
            this.SupressZeroes = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.Layer = new System.Windows.Forms.TextBox();
            this.StdMM = new System.Windows.Forms.Button();
            this.OkBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.button5 = new System.Windows.Forms.Button();
            this.SaveAsDefault = new System.Windows.Forms.Button();
            this.AlwaysUseDefault = new System.Windows.Forms.CheckBox();
            this.OpenDefault = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.TextGap = new UniEdit();
            this.DimScaling = new UniEdit();
            this.AdjDimSnap = new UniEdit();
            this.FirstDimSnap = new UniEdit();
            this.ArrowLength = new UniEdit();
            this.AngularDecimalPlaces = new UniEdit();
            this.DecimalPlaces = new UniEdit();
            this.ValueScaling = new UniEdit();
            this.WitnessOffset = new UniEdit();
            this.WitnessExtension = new UniEdit();
            this.TextHeight = new UniEdit();
            this.SuspendLayout();
            // 
            // LineColorPanel
            // 
            this.LineColorPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources( this.LineColorPanel, "LineColorPanel" );
            this.LineColorPanel.Name = "LineColorPanel";
            this.LineColorPanel.Click += new System.EventHandler( this.LineColorPanel_Click );
            this.LineColorPanel.Paint += new System.Windows.Forms.PaintEventHandler( this.LineColorPanel_Paint );
            // 
            // label1
            // 
            resources.ApplyResources( this.label1, "label1" );
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources( this.label2, "label2" );
            this.label2.Name = "label2";
            // 
            // TextColorPanel
            // 
            this.TextColorPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources( this.TextColorPanel, "TextColorPanel" );
            this.TextColorPanel.Name = "TextColorPanel";
            this.TextColorPanel.Click += new System.EventHandler( this.TextColorPanel_Click );
            // 
            // SupressZeroes
            // 
            resources.ApplyResources( this.SupressZeroes, "SupressZeroes" );
            this.SupressZeroes.Name = "SupressZeroes";
            this.SupressZeroes.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            resources.ApplyResources( this.label3, "label3" );
            this.label3.Name = "label3";
            // 
            // Layer
            // 
            resources.ApplyResources( this.Layer, "Layer" );
            this.Layer.Name = "Layer";
            // 
            // StdMM
            // 
            resources.ApplyResources( this.StdMM, "StdMM" );
            this.StdMM.Name = "StdMM";
            this.StdMM.UseVisualStyleBackColor = true;
            this.StdMM.Click += new System.EventHandler( this.StdMM_Click );
            // 
            // OkBtn
            // 
            resources.ApplyResources( this.OkBtn, "OkBtn" );
            this.OkBtn.Name = "OkBtn";
            this.OkBtn.UseVisualStyleBackColor = true;
            this.OkBtn.Click += new System.EventHandler( this.OkBtn_Click );
            // 
            // CancelBtn
            // 
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources( this.CancelBtn, "CancelBtn" );
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler( this.CancelBtn_Click );
            // 
            // button5
            // 
            resources.ApplyResources( this.button5, "button5" );
            this.button5.Name = "button5";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler( this.button5_Click );
            // 
            // SaveAsDefault
            // 
            resources.ApplyResources( this.SaveAsDefault, "SaveAsDefault" );
            this.SaveAsDefault.Name = "SaveAsDefault";
            this.SaveAsDefault.UseVisualStyleBackColor = true;
            this.SaveAsDefault.Click += new System.EventHandler( this.SaveAsDefault_Click );
            // 
            // AlwaysUseDefault
            // 
            resources.ApplyResources( this.AlwaysUseDefault, "AlwaysUseDefault" );
            this.AlwaysUseDefault.Name = "AlwaysUseDefault";
            this.AlwaysUseDefault.UseVisualStyleBackColor = true;
            // 
            // OpenDefault
            // 
            resources.ApplyResources( this.OpenDefault, "OpenDefault" );
            this.OpenDefault.Name = "OpenDefault";
            this.OpenDefault.UseVisualStyleBackColor = true;
            this.OpenDefault.Click += new System.EventHandler( this.OpenDefault_Click );
            // 
            // button1
            // 
            this.button1.Image = global::DALVEREX.DORROTRA.Properties.Resources.auto;
            resources.ApplyResources( this.button1, "button1" );
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler( this.button1_Click );
            // 
            // TextGap
            // 
            this.TextGap.DefaultColor = System.Drawing.Color.Blue;
            this.TextGap.EditUnit = UnitType.DefaultLinearUnits;
            this.TextGap.EditValue = 0D;
            resources.ApplyResources( this.TextGap, "TextGap" );
            this.TextGap.MaxValueEnabled = true;
            this.TextGap.MinValue = 0.01D;
            this.TextGap.MinValueEnabled = true;
            this.TextGap.Name = "TextGap";
            this.TextGap.TextBackColor = System.Drawing.SystemColors.Window;
            this.TextGap.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.TextGap.ValueUnit = UnitType.Millimeter;
            // 
            // DimScaling
            // 
            this.DimScaling.DefaultColor = System.Drawing.Color.Blue;
            this.DimScaling.EditValue = 0D;
            resources.ApplyResources( this.DimScaling, "DimScaling" );
            this.DimScaling.MaxValueEnabled = true;
            this.DimScaling.MinValue = 0.01D;
            this.DimScaling.MinValueEnabled = true;
            this.DimScaling.Name = "DimScaling";
            this.DimScaling.TextBackColor = System.Drawing.SystemColors.Window;
            this.DimScaling.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.DimScaling.ValueUnit = UnitType.Millimeter;
            // 
            // AdjDimSnap
            // 
            this.AdjDimSnap.DefaultColor = System.Drawing.Color.Blue;
            this.AdjDimSnap.EditUnit = UnitType.DefaultLinearUnits;
            this.AdjDimSnap.EditValue = 0D;
            resources.ApplyResources( this.AdjDimSnap, "AdjDimSnap" );
            this.AdjDimSnap.MaxValueEnabled = true;
            this.AdjDimSnap.MinValue = 0.01D;
            this.AdjDimSnap.MinValueEnabled = true;
            this.AdjDimSnap.Name = "AdjDimSnap";
            this.AdjDimSnap.TextBackColor = System.Drawing.SystemColors.Window;
            this.AdjDimSnap.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.AdjDimSnap.ValueUnit = UnitType.Millimeter;
            // 
            // FirstDimSnap
            // 
            this.FirstDimSnap.DefaultColor = System.Drawing.Color.Blue;
            this.FirstDimSnap.EditUnit = UnitType.DefaultLinearUnits;
            this.FirstDimSnap.EditValue = 0D;
            resources.ApplyResources( this.FirstDimSnap, "FirstDimSnap" );
            this.FirstDimSnap.MaxValueEnabled = true;
            this.FirstDimSnap.MinValue = 0.01D;
            this.FirstDimSnap.MinValueEnabled = true;
            this.FirstDimSnap.Name = "FirstDimSnap";
            this.FirstDimSnap.TextBackColor = System.Drawing.SystemColors.Window;
            this.FirstDimSnap.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.FirstDimSnap.ValueUnit = UnitType.Millimeter;
            // 
            // ArrowLength
            // 
            this.ArrowLength.DefaultColor = System.Drawing.Color.Blue;
            this.ArrowLength.EditUnit = UnitType.DefaultLinearUnits;
            this.ArrowLength.EditValue = 0D;
            resources.ApplyResources( this.ArrowLength, "ArrowLength" );
            this.ArrowLength.MaxValue = 1000D;
            this.ArrowLength.MaxValueEnabled = true;
            this.ArrowLength.MinValue = 0.01D;
            this.ArrowLength.MinValueEnabled = true;
            this.ArrowLength.Name = "ArrowLength";
            this.ArrowLength.TextBackColor = System.Drawing.SystemColors.Window;
            this.ArrowLength.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.ArrowLength.ValueUnit = UnitType.Millimeter;
            // 
            // AngularDecimalPlaces
            // 
            this.AngularDecimalPlaces.DecimalPlaces = 0;
            this.AngularDecimalPlaces.DefaultColor = System.Drawing.Color.Blue;
            this.AngularDecimalPlaces.EditValue = 0D;
            resources.ApplyResources( this.AngularDecimalPlaces, "AngularDecimalPlaces" );
            this.AngularDecimalPlaces.MaxValueEnabled = true;
            this.AngularDecimalPlaces.MinValue = 0.01D;
            this.AngularDecimalPlaces.MinValueEnabled = true;
            this.AngularDecimalPlaces.Name = "AngularDecimalPlaces";
            this.AngularDecimalPlaces.TextBackColor = System.Drawing.SystemColors.Window;
            this.AngularDecimalPlaces.TextForeColor = System.Drawing.SystemColors.WindowText;
            // 
            // DecimalPlaces
            // 
            this.DecimalPlaces.DecimalPlaces = 0;
            this.DecimalPlaces.DefaultColor = System.Drawing.Color.Blue;
            this.DecimalPlaces.EditValue = 0D;
            resources.ApplyResources( this.DecimalPlaces, "DecimalPlaces" );
            this.DecimalPlaces.MinValue = 0.01D;
            this.DecimalPlaces.Name = "DecimalPlaces";
            this.DecimalPlaces.TextBackColor = System.Drawing.SystemColors.Window;
            this.DecimalPlaces.TextForeColor = System.Drawing.SystemColors.WindowText;
            // 
            // ValueScaling
            // 
            this.ValueScaling.DefaultColor = System.Drawing.Color.Blue;
            this.ValueScaling.EditValue = 0D;
            resources.ApplyResources( this.ValueScaling, "ValueScaling" );
            this.ValueScaling.MaxValueEnabled = true;
            this.ValueScaling.MinValue = 0.01D;
            this.ValueScaling.MinValueEnabled = true;
            this.ValueScaling.Name = "ValueScaling";
            this.ValueScaling.TextBackColor = System.Drawing.SystemColors.Window;
            this.ValueScaling.TextForeColor = System.Drawing.SystemColors.WindowText;
            // 
            // WitnessOffset
            // 
            this.WitnessOffset.DefaultColor = System.Drawing.Color.Blue;
            this.WitnessOffset.EditUnit = UnitType.DefaultLinearUnits;
            this.WitnessOffset.EditValue = 0D;
            this.WitnessOffset.FixedDecimals = true;
            resources.ApplyResources( this.WitnessOffset, "WitnessOffset" );
            this.WitnessOffset.MaxValueEnabled = true;
            this.WitnessOffset.MinValue = 0.01D;
            this.WitnessOffset.Name = "WitnessOffset";
            this.WitnessOffset.TextBackColor = System.Drawing.SystemColors.Window;
            this.WitnessOffset.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.WitnessOffset.ValueUnit = UnitType.Millimeter;
            // 
            // WitnessExtension
            // 
            this.WitnessExtension.DefaultColor = System.Drawing.Color.Blue;
            this.WitnessExtension.EditUnit = UnitType.DefaultLinearUnits;
            this.WitnessExtension.EditValue = 0D;
            this.WitnessExtension.FixedDecimals = true;
            resources.ApplyResources( this.WitnessExtension, "WitnessExtension" );
            this.WitnessExtension.MaxValueEnabled = true;
            this.WitnessExtension.MinValue = 0.01D;
            this.WitnessExtension.Name = "WitnessExtension";
            this.WitnessExtension.TextBackColor = System.Drawing.SystemColors.Window;
            this.WitnessExtension.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.WitnessExtension.ValueUnit = UnitType.Millimeter;
            // 
            // TextHeight
            // 
            this.TextHeight.DefaultColor = System.Drawing.Color.Blue;
            this.TextHeight.EditUnit = UnitType.DefaultLinearUnits;
            this.TextHeight.EditValue = 0D;
            resources.ApplyResources( this.TextHeight, "TextHeight" );
            this.TextHeight.MaxValueEnabled = true;
            this.TextHeight.MinValue = 0.01D;
            this.TextHeight.MinValueEnabled = true;
            this.TextHeight.Name = "TextHeight";
            this.TextHeight.TextBackColor = System.Drawing.SystemColors.Window;
            this.TextHeight.TextForeColor = System.Drawing.SystemColors.WindowText;
            this.TextHeight.ValueUnit = UnitType.Millimeter;
            // 
            // DimSettingsForm
            // 
            this.AcceptButton = this.OkBtn;
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelBtn;
            this.Controls.Add( this.button1 );
            this.Controls.Add( this.OpenDefault );
            this.Controls.Add( this.AlwaysUseDefault );
            this.Controls.Add( this.SaveAsDefault );
            this.Controls.Add( this.TextGap );
            this.Controls.Add( this.button5 );
            this.Controls.Add( this.CancelBtn );
            this.Controls.Add( this.OkBtn );
            this.Controls.Add( this.StdMM );
            this.Controls.Add( this.DimScaling );
            this.Controls.Add( this.AdjDimSnap );
            this.Controls.Add( this.FirstDimSnap );
            this.Controls.Add( this.ArrowLength );
            this.Controls.Add( this.AngularDecimalPlaces );
            this.Controls.Add( this.DecimalPlaces );
            this.Controls.Add( this.ValueScaling );
            this.Controls.Add( this.Layer );
            this.Controls.Add( this.label3 );
            this.Controls.Add( this.WitnessOffset );
            this.Controls.Add( this.WitnessExtension );
            this.Controls.Add( this.TextHeight );
            this.Controls.Add( this.SupressZeroes );
            this.Controls.Add( this.label2 );
            this.Controls.Add( this.TextColorPanel );
            this.Controls.Add( this.label1 );
            this.Controls.Add( this.LineColorPanel );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DimSettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler( this.DimSettingsForm_KeyDown );
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        private System.Windows.Forms.Panel LineColorPanel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel TextColorPanel;
        private System.Windows.Forms.CheckBox SupressZeroes;
        private UniEdit TextHeight;
        private UniEdit WitnessExtension;
        private UniEdit WitnessOffset;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox Layer;
        private UniEdit ValueScaling;
        private UniEdit DecimalPlaces;
        private UniEdit AngularDecimalPlaces;
        private UniEdit ArrowLength;
        private UniEdit FirstDimSnap;
        private UniEdit AdjDimSnap;
        private UniEdit DimScaling;
        private System.Windows.Forms.Button StdMM;
        private System.Windows.Forms.Button OkBtn;
        private System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.Button button5;
        private UniEdit TextGap;
        private System.Windows.Forms.Button SaveAsDefault;
        private System.Windows.Forms.CheckBox AlwaysUseDefault;
        private System.Windows.Forms.Button OpenDefault;
        private System.Windows.Forms.Button button1;
    }
}
