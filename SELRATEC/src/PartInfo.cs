using DALVEREX;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.DB;
using System;
using System.Windows.Forms;

namespace SELRATEC
{
  /// <summary>Part info.</summary>
  public class PartInfo
  {
    /// <summary>Part.</summary>
    public object Part { get; set; } = null;
    /// <summary>Part def.</summary>
    public Guid PartDef { get; set; } = Guid.Empty;
    /// <summary>Part DB.</summary>
    public int DBID { get; internal set; }
    /// <summary>Name.</summary>
    public string Name { get; set; }
    /// <summary>Customer.</summary>
    public string Customer { get; set; }
    /// <summary>Quantity.</summary>
    public int Quantity { get; set; } = 0;
    /// <summary>Contours.</summary>
    public int Contours { get; internal set; } = 0;
    /// <summary>Area.</summary>
    public double Area { get; internal set; } = 0;
    /// <summary>Weight.</summary>
    public double Weight { get; internal set; } = 0;
    /// <summary>Tooldist.</summary>
    public double ToolDist { get; internal set; } = 0;
    /// <summary>Tools.</summary>
    public int Tools { get; internal set; } = 0;
    /// <summary>Baspoint.</summary>
    public Point2d BasePoint { get; internal set; }
    /// <summary>User1 of a part.</summary>
    public string User1 { get; set; }
    /// <summary>User2 of a part.</summary>
    public string User2 { get; set; }
    /// <summary>User3 of a part.</summary>
    public string User3 { get; set; }
    /// <summary>
    /// User5 and User4 carry no documentation comment, unlike User1 to User3.
    /// </summary>
    public string User5 { get; set; }
    public string User4 { get; set; }
    /// <summary>Date that the parts was added.</summary>
    public DateTime Date { get; set; }
    /// <summary>The filler index 0-3.</summary>
    public int Filler { get; set; } = 0;
    /// <summary>The rotation index 0-3.</summary>
    public int Rot { get; set; } = 0;
    /// <summary>True, if the part has been mirrored.</summary>
    public bool Mirror { get; set; } = false;
    /// <summary>The priority of the part in the database.</summary>
    public int Priority { get; set; } = 0;
    /// <summary>True for common cut parts.</summary>
    public bool CommonCut { get; set; } = false;
    /// <summary>Searchs for holes to place a part.</summary>
    public bool UseHoles { get; set; } = false;
    /// <summary>Returns the name.</summary>
    public override string ToString()
    {
      // Returns the name so that list controls display the part by name; a null Name yields null.
      return Name;
    }
  }
}
