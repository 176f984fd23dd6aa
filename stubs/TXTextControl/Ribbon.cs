// Stand-in for TX Text Control's ribbon user interface (TXTextControl.Windows.Forms.Ribbon), the
// barcode frame and control (TXTextControl.Barcode) and the chart drawing events
// (TXTextControl.DataVisualization): plain WinForms controls that hold what the designer sets.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TXTextControl.Windows.Forms.Ribbon
{
    public class RibbonButton : Button
    {
        public System.Drawing.Image LargeIcon { get; set; }
        public System.Drawing.Image SmallIcon { get; set; }
        public string KeyTip { get; set; }
    }
    public class RibbonSeperator : Control { }
    public class RibbonTab : TabPage { }
    public class RibbonFormattingTab : RibbonTab { }
    public class RibbonInsertTab : RibbonTab { }
    public class RibbonPageLayoutTab : RibbonTab { }
    public class RibbonViewTab : RibbonTab { }
    public class RibbonReportingTab : RibbonTab
    {
        public DocumentServer.DataSources.DataSourceManager DataSourceManager { get; } = new DocumentServer.DataSources.DataSourceManager();
    }
    public class RibbonTableLayoutTab : RibbonTab
    {
        public enum RibbonItem { MenuButtonDistribute }
        readonly Dictionary<RibbonItem, Control> items = new Dictionary<RibbonItem, Control>();
        /// <summary>The tab's built-in item: the Distribute menu holds four buttons here.</summary>
        public Control FindItem(RibbonItem item)
        {
            if (!items.TryGetValue(item, out Control c))
            {
                var m = new RibbonMenuButton();
                for (int i = 0; i < 4; i++) m.DropDownItems.Add(new RibbonButton());
                items[item] = c = m;
            }
            return c;
        }
    }
    public class RibbonMenuButton : RibbonButton
    {
        public List<Control> DropDownItems { get; } = new List<Control>();
    }
    public class RibbonFrameLayoutTab : RibbonTab { }
    public class RibbonFormulaTab : RibbonTab { }
    public class RibbonFormFieldsTab : RibbonTab { }
    public class RibbonChartLayoutTab : RibbonTab { }

    public class ContextualTabGroup : Component2
    {
        public string Header { get; set; }
        public List<RibbonTab> ContextualTabs { get; } = new List<RibbonTab>();
        public bool Visible { get; set; }
        public Color BackColor { get; set; }
        public string Name { get; set; }
    }

    public class Component2 : System.ComponentModel.Component { }

    public class Ribbon : TabControl
    {
        public List<Control> ApplicationMenuItems { get; } = new List<Control>();
        public List<ContextualTabGroup> ContextualTabGroups { get; } = new List<ContextualTabGroup>();
        public bool HotTrack { get; set; }
    }

    public class RibbonForm : Form
    {
        public void SetQuickAccessToolbarStandardItems(RibbonButton[] items) { }
    }
}

namespace TXTextControl.Barcode
{
    /// <summary>Where the barcode sits in its frame.</summary>
    public enum Alignment { TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }

    public class BarcodeFrame : FrameBase
    {
        public TXBarcodeControl Barcode { get; set; } = new TXBarcodeControl();
    }

    public enum BarcodeType { Automatic, QRCode, Code128, Code39, EAN13, DataMatrix, PDF417 }

    public class TXBarcodeControl : UserControl
    {
        public BarcodeType BarcodeType { get; set; }
        public Alignment Alignment { get; set; }
        public int UpperTextLength { get; set; }
        public bool ShowText { get; set; }
        public int Angle { get; set; }
        public string AdditionalText { get; set; }
        public static string GetDefaultText(BarcodeType type) => type == BarcodeType.EAN13 ? "123456789012" : "12345678";
        public static int GetMinimumTextLength(BarcodeType type) => type == BarcodeType.EAN13 ? 12 : 1;
        public static int GetMaximumTextLength(BarcodeType type) => type == BarcodeType.EAN13 ? 13 : 1000;
        public static bool IsTextValid(BarcodeType type, string text) =>
            text != null && text.Length >= GetMinimumTextLength(type) && text.Length <= GetMaximumTextLength(type);
    }
}

namespace TXTextControl.DataVisualization
{
    public class DrawingEventArgs : EventArgs { }
    public delegate void DrawingEventHandler(object sender, DrawingEventArgs e);
    public class ChartFrame : FrameBase { }
}

