using System.Drawing.Drawing2D;
using DALVEREX.Genamo;

namespace PSN
{
  /// <summary>
  /// Types of access to Postscript objects and VM
  /// </summary>
  public enum AccessType
  {
    /// <summary>
    /// Ordered from most to least permissive.
    /// </summary>
    Unlimited = 0,
    ReadOnly,
    ExecuteOnly,
    None
  }
  
  /// <summary>
  /// A subset of PostScript error codes
  /// </summary>
  public enum PostScriptError
  {
    /// <summary>
    /// Used as the error kind carried by Stop.
    /// </summary>
    undefined = 0,
    typecheck,
    undefinedresult,
    invalidaccess,
    stopped,
    invalidexit,
    stackunderflow,
    rangecheck,
    unmatchedmark,
    syntaxerror,
    nocurrentpoint,
    ioerror,
    invalidfont,
    undefinedresource
  }

  /// <summary>
  /// Supported colorspaces
  /// </summary>
  public enum ColorSpace
  {
    DeviceGray,
    DeviceRGB,
    DeviceCMYK
  }
}
