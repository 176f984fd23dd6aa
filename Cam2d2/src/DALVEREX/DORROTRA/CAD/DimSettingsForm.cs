/*
 * A dialog for editing a DimensionSettings. The constructor copies a settings object into the
 * controls through Populate, and CurrentDimensionSettings builds a new object back from whatever
 * the controls hold. The two colors are kept as integer codes in fields, and each property setter
 * also repaints its preview panel. Buttons can fill in standard metric values, save to or load
 * from "dimension.cfg", and work out DimScaling from a paper size or from the drawing extents.
 * Only OK writes the AlwaysUseDefault checkbox back to the system variable.
 */
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using System;
using System.Windows.Forms;
using static DALVEREX.DORROTRA.ColorUtil;

namespace DALVEREX.DORROTRA.CAD
{
    public partial class DimSettingsForm : Form
    {
        /// <summary>
        /// Integer color codes. The panels only show them converted to a Color, so these fields,
        /// not the panel colors, are what CurrentDimensionSettings returns.
        /// </summary>
        private int _lineColor;
        private int _textColor;

        /// <summary>
        /// InitializeComponent must run first, because translation and Populate both touch the
        /// controls. AlwaysUseDefault comes from the system variable, not from dset.
        /// </summary>
        public DimSettingsForm(DimensionSettings dset)
        {
            InitializeComponent();
            Translator.TranslateForm( this, true );
            Populate( dset );
            AlwaysUseDefault.Checked = CoreAPI.SystemVariables.UseDefaultDimStyle;
        }

        /// <summary>
        /// Shared by the constructor and OpenDefault. Colors go through the property setters so the
        /// panels repaint as well.
        /// </summary>
        private void Populate(DimensionSettings dset)
        {
            LineColor = dset.LineColor;
            TextColor = dset.TextColor;
            SupressZeroes.Checked = dset.SuppressZeroes;
            TextHeight.Value = dset.TextHeight;
            TextGap.Value = dset.TextGap;
            WitnessExtension.Value = dset.WitnessLineExtension;
            WitnessOffset.Value = dset.WitnessLineOffset;
            // A null layer becomes an empty string. It is trimmed here and again in
            // CurrentDimensionSettings, so a round trip gives the same text.
            Layer.Text = (dset.Layer ?? String.Empty).Trim();
            ValueScaling.Value = dset.ValueScaling;
            DecimalPlaces.Value = dset.DecimalPlaces;
            AngularDecimalPlaces.Value = dset.AngularDecimalPlaces;
            ArrowLength.Value = dset.ArrowLength;
            FirstDimSnap.Value = dset.FirstDimensionSnap;
            AdjDimSnap.Value = dset.AdjacentDimensionSnap;
            DimScaling.Value = dset.DimensionScaling;
        }

        public int LineColor
        {
            get
            {
                return _lineColor;
            }
            // Setting the value also updates the panel, which keeps the preview matched to the
            // stored code.
            set
            {
                _lineColor = value;
                LineColorPanel.BackColor = DORROTRAIntToColor( _lineColor );
            }
        }

        public int TextColor
        {
            get
            {
                return _textColor;
            }
            set
            {
                _textColor = value;
                TextColorPanel.BackColor = DORROTRAIntToColor( _textColor );
            }
        }

        private void LineColorPanel_Paint( object sender, PaintEventArgs e )
        {
        }

        /// <summary>
        /// The picker always opens on CadColor.Foreground, not on the current line color. The value
        /// changes only when SelectColor returns true, so a cancelled picker leaves it as it was.
        /// </summary>
        private void LineColorPanel_Click( object sender, EventArgs e )
        {
            int clr = CadColor.Foreground;
            if ( ColorForm.SelectColor( LTF.SelectColor, false, false, ref clr, false ) )
            {
                LineColor = clr;
            }
        }

        private void TextColorPanel_Click( object sender, EventArgs e )
        {
            int clr = CadColor.Foreground;
            if ( ColorForm.SelectColor( LTF.SelectColor, false, false, ref clr, false ) )
            {
                TextColor = clr;
            }
        }

        /// <summary>
        /// Each get builds a new object from the live controls. The two decimal-place settings are
        /// read with IntValue rather than Value.
        /// </summary>
        public DimensionSettings CurrentDimensionSettings
        {
            get
            {
                return new DimensionSettings
                {
                    LineColor = LineColor,
                    TextColor = TextColor,
                    SuppressZeroes = SupressZeroes.Checked,
                    TextHeight = TextHeight.Value,
                    TextGap = TextGap.Value,
                    WitnessLineExtension = WitnessExtension.Value,
                    WitnessLineOffset = WitnessOffset.Value,
                    Layer = Layer.Text.Trim(),
                    ValueScaling = ValueScaling.Value,
                    DecimalPlaces = DecimalPlaces.IntValue,
                    AngularDecimalPlaces = AngularDecimalPlaces.IntValue,
                    ArrowLength = ArrowLength.Value,
                    FirstDimensionSnap = FirstDimSnap.Value,
                    AdjacentDimensionSnap = AdjDimSnap.Value,
                    DimensionScaling = DimScaling.Value
                };
            }
        }

        private void menuStrip1_ItemClicked( object sender, ToolStripItemClickedEventArgs e )
        {
        }

        /// <summary>
        /// The page size is stored as extents from (0,0) to (width,height) in the item's Tag, where
        /// ScaleSizeClick reads it back.
        /// </summary>
        private void AddMenuItem( ContextMenu mnu, string str, double width, double height )
        {
            Extents2d ex = new Extents2d( 0.0, 0.0, width, height );
            MenuItem item = mnu.MenuItems.Add( str );
            item.Tag = ex;
            item.Click += ScaleSizeClick;
        }

        /// <summary>
        /// Takes the larger of the two drawing-to-page ratios so the drawing fits the page in both
        /// directions. heightScale actually holds the width ratio, but only the maximum is used.
        /// Example: a drawing of 840×300 on 297×210 gives max(2.83, 1.43) = 2.83.
        /// </summary>
        private void ScaleSizeClick( object sender, EventArgs e )
        {
            Extents2d pageExtent = ( sender as MenuItem ).Tag as Extents2d;

            Extents2d drawingExtent = DirectDrawUtil.ExtentsAll( false, true );
            double drawingWidth = drawingExtent.Width;
            double drawingHeight = drawingExtent.Height;
            // Clamping keeps an empty or flat drawing from giving a zero scale.
            if ( drawingWidth < 0.1 ) drawingWidth = 0.1;
            if ( drawingHeight < 0.1 ) drawingHeight = 0.1;
            double pageWidth = pageExtent.Width;
            double pageHeight = pageExtent.Height;
            double heightScale = drawingWidth / pageWidth;
            double widthScale = drawingHeight / pageHeight;
            DimScaling.Value = Math.Max( heightScale, widthScale );
        }

        /// <summary>
        /// The page sizes are in millimetres, width then height, so each vertical entry swaps the
        /// numbers of its horizontal entry.
        /// </summary>
        private void button5_Click( object sender, EventArgs e )
        {
            ContextMenu mnu = new ContextMenu();
            AddMenuItem( mnu, "A1" + Translator.GetString( "CmdPaper_Vertical" ), 420.0, 594.0 );
            AddMenuItem( mnu, "A1" + Translator.GetString( "CmdPaper_Horizontal" ), 594.0, 420.0 );
            AddMenuItem( mnu, "A2" + Translator.GetString( "CmdPaper_Vertical" ), 297.0, 420.0 );
            AddMenuItem( mnu, "A2" + Translator.GetString( "CmdPaper_Horizontal" ), 420.0, 297.0 );
            AddMenuItem( mnu, "A3" + Translator.GetString( "CmdPaper_Vertical" ), 210.0, 297.0 );
            AddMenuItem( mnu, "A3" + Translator.GetString( "CmdPaper_Horizontal" ), 297.0, 210.0 );
            AddMenuItem( mnu, "A4" + Translator.GetString( "CmdPaper_Vertical" ), 148.0, 210.0 );
            AddMenuItem( mnu, "A4" + Translator.GetString( "CmdPaper_Horizontal" ), 210.0, 148.0 );
            // Show takes a position relative to the form, so the screen cursor position is
            // converted first.
            mnu.Show( this, PointToClient( Cursor.Position ) );
        }

        private void OkBtn_Click( object sender, EventArgs e )
        {
            // The system variable is written only here, so Cancel and Escape leave it unchanged.
            CoreAPI.SystemVariables.UseDefaultDimStyle = AlwaysUseDefault.Checked;
            DialogResult = DialogResult.OK;
        }

        private void CancelBtn_Click( object sender, EventArgs e )
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// KeyPreview lets the form see Escape before the focused control does.
        /// </summary>
        private void DimSettingsForm_KeyDown( object sender, KeyEventArgs e )
        {
            if ( e.KeyCode == Keys.Escape )
            {
                CancelBtn_Click( sender, new EventArgs() );
            }
        }

        /// <summary>
        /// Fills every control except AlwaysUseDefault.
        /// </summary>
        private void StdMM_Click( object sender, EventArgs e )
        {
            LineColor = CadColor.Yellow;
            TextColor = CadColor.Green;
            TextHeight.Value = 3.5;
            TextGap.Value = 0.625;
            WitnessExtension.Value = 1.25;
            WitnessOffset.Value = 0.625;
            Layer.Text = "0";
            ValueScaling.Value = 1.0;
            DecimalPlaces.Value = 3;
            AngularDecimalPlaces.Value = 2;
            ArrowLength.Value = 2.5;
            FirstDimSnap.Value = 12;
            AdjDimSnap.Value = 10;
            DimScaling.Value = 1.0;
            SupressZeroes.Checked = false;
        }

        private void SaveAsDefault_Click( object sender, EventArgs e )
        {
            // Saves the values currently on screen, not the settings passed to the constructor.
            CurrentDimensionSettings.SaveToCFG( "dimension.cfg" );
            MessageBox.Show( "Dimension style saved", LTF.DimensionStyle );
        }

        private void OpenDefault_Click( object sender, EventArgs e )
        {
            // Loads into a new object and then refreshes every control from it, which discards
            // unsaved edits.
            DimensionSettings dset = new DimensionSettings();
            dset.LoadFromCFG( "dimension.cfg" );
            Populate( dset );
        }

        /// <summary>
        /// Sets the scale to 0.5% of the height the drawing would need at the screen's aspect
        /// ratio. Example: view 400×200 (aspect 2) and drawing 300×50 (aspect 6) give h = 50·6/2 =
        /// 150, so the scale is 0.75.
        /// </summary>
        private void button1_Click( object sender, EventArgs e )
        {
            Extents2d ex = DirectDrawUtil.ExtentsAll( false, true );
            Extents2d wr = DirectDrawUtil.VisibleWorldRect( CoreAPI.CurrentDrawing );
            double screenAspect = wr.Width / wr.Height;
            double h = ex.Height;
            if ( h < 0.1 ) h = 0.1;
            double shapeAspect = ex.Width / h;
            if ( shapeAspect > screenAspect )
                h *= shapeAspect / screenAspect;
            DimScaling.Value = h * 0.005;
        }
    }
}
