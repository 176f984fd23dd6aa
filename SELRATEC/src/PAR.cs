using System;
using System.Collections.Generic;
using System.Reflection;
using Cam2d2;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.DB;
using System.Windows.Forms;
using System.Drawing;
using DALVEREX;

namespace SELRATEC
{
    /// <summary>A class to manage parametric parts</summary>
  public static class PAR
  {
    /// <summary>This function will register a parametric part that creates a part which parameters can be modified from outside (e.g. via dxfpar).
    /// Name will be used to create a label for the icon, group will be used for the button group (e.g. profiles on insert menu) and the tooltip. img is the icon
    /// parameters are defined with the PARVal class, where you can create PARVal objects like PARVal.Par("width",1000) etc.
    /// the callback function has a dictionary with all the variables in it and returns a list of CAD Entities (e.g. graphic elements) to be inserted to the drawing as part.
    /// </summary>
    public static void RegisterParametricPart(string group, string name, Image img, Func<Dictionary<string, double>, List<object>> callback, params PARVal[] parameters)
    {
      // The calling assembly is captured here, inside this method, so the registration records the
      // add-in that called it rather than this library.
      var sourceassembly = Assembly.GetCallingAssembly();
      Dictionary<string, double> defaults = new Dictionary<string, double>();
      Dictionary<string, string> types = new Dictionary<string, string>();
      // A repeated parameter name overwrites the earlier entry, so the last definition wins in
      // both dictionaries.
      foreach (var p in parameters)
      {
        defaults[p.Name] = p.Default;
        string type = "R";
        if (p.Distance)
          type = "D";
        else if (p.Angle)
          type = "A";
        else if (p.IsInt)
          type = "I";
        types[p.Name] = type;
      }
      CoreAPI.RegisterParametricPart(group, name, img, callback, defaults, types, sourceassembly);
    }
    /// <summary>Creates a line entity.</summary>
    public static object Line(double x1, double y1, double x2, double y2, int color = CadColor.CurrentColor)
    {
      var p = new EntityLine(x1, y1, x2, y2);
      p.Color = color;
      return p;
    }
    /// <summary>Creates a circle entity.</summary>
    public static object Circle(double cx, double cy, double radius, int color = CadColor.CurrentColor)
    {
      var p = new EntityCircle(cx, cy, radius);
      p.Color = color;
      return p;
    }
    /// <summary>Creates a rectangle entity.</summary>
    public static object Rectangle(double x1, double y1, double x2, double y2, int color = CadColor.CurrentColor)
    {
      // The corners are fed into an extents box, so their order does not matter; (10,5) and (0,0)
      // give the same rectangle as (0,0) and (10,5).
      Extents2d ext = new Extents2d();
      ext.Append(new Point2d(x1, y1));
      ext.Append(new Point2d(x2, y2));
      var p = new EntityPoly(((Geometry2d)ext).ToPoly());
      p.Color = color;
      return p;
    }
    /// <summary>Creates a polyline.</summary>
    public static object Polyline(DALVEREX.Genamo.Poly2d pl, int color = CadColor.CurrentColor)
    {
      var p = new EntityPoly(pl);
      p.Color = color;
      return p;
    }
    /// <summary>Creates an ellipse entity.</summary>
    public static object Ellipse(double x, double y, double r1, double r2, double angle = 0, double startang = 0, double endang = Math.PI*2, int color = CadColor.CurrentColor)
    {
      var p = new EntityEllipse(new Ellipse2d(new Point2d(x,y),r1,r2,angle,startang,endang));
      p.Color = color;
      return p;
    }
    /// <summary>Creates a point entity.</summary>
    public static object Point(double x, double y, int color = CadColor.CurrentColor)
    {
      var p = new EntityPoint(x, y);
      p.Color = color;
      return p;
    }
      
  }
    /// <summary>The parameter value for parametric parts.</summary>
  public class PARVal
  {
      /// <summary>Name of the parameter.</summary>
    public string Name;
      /// <summary>True, if the parameter is a length or distance.</summary>
    public bool Distance;
      /// <summary>True, if the parameter is an angle.</summary>
    public bool Angle;
      /// <summary>True, for integer values.</summary>
    public bool IsInt;
      /// <summary>The default value in mm or radiant.</summary>
    public double Default;
      /// <summary>Creates a non-special parameter.</summary>
    public static PARVal Par(string name, double def)
    {
      // IsInt is left unset here, which defaults it to false.
      return new PARVal() { Name = name, Distance = false, Angle = false, Default = def };
    }
      /// <summary>Creates a distance parameter.</summary>
    public static PARVal ParDist(string name, double def)
    {
      return new PARVal() { Name = name, Distance = true, Angle = false, Default = def };
    }
      /// <summary>Creates an angle parameter.</summary>
    public static PARVal ParAngle(string name, double def)
    {
      return new PARVal() { Name = name, Distance = false, Angle = true, Default = def };
    }
      /// <summary>Creates an integer parameter</summary>
    public static PARVal ParInt(string name, int def)
    {
      // The int default is widened to a double, so every default is handed to the callback as a
      // double.
      return new PARVal() { Name = name, Distance = false, Angle = false, IsInt = true, Default = def };
    }
  }
}
