using DALVEREX;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.DB;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SELRATEC
{
  /// <summary>Sheet info.</summary>
  public class SheetInfo
  {
    /// <summary>Sheet.</summary>
    public object Sheet { get; set; } = null;
    /// <summary>Name.</summary>
    public string Name { get; set; } = "";
    /// <summary>Info.</summary>
    public string Info { get; set; } = "";
    /// <summary>Reference.</summary>
    public string Reference { get; set; } = "";
    /// <summary>Stored.</summary>
    public string Storage { get; set; } = "";
    /// <summary>Files.</summary>
    public List<string> Files { get; set; } = new List<string>();
    /// <summary>Show text.</summary>
    public bool ShowText { get; set; } = false;
    /// <summary>True to show below.</summary>
    public bool TextBelow { get; set; } = false;
    /// <summary>True if clamp zones are used.</summary>
    public bool UseClampZones { get; set; } = false;
    /// <summary>Text height.</summary>
    public double TextHeight { get; set; } = 0;
    /// <summary>Weight.</summary>
    public double Weight { get; internal set; } = 0;
    /// <summary>Area.</summary>
    public double Area { get; internal set; } = 0;
    ///<summary>Collars width.</summary>
    public double CollarWidth { get; set; } = 0;
    ///<summary>Quantity.</summary>
    public int Quantity { get; set; } = 0;
    ///<summary>Sheet value.</summary>
    public double SheetValue { get; set; } = 0;
    /// <summary>Override to string.</summary>
    public override string ToString()
    {
      // Returns the name so that list controls display the sheet by name.
      return Name;
    }
  }

}
