/*
 * Assigns colours to the distinct part definitions of selected parts and defines two helpers used
 * with it. CommandAutoColorParts gathers the selected parts, draws a fresh palette from
 * ColorSmooth and turns on coloured-part display. ColorSmooth steps its hue by the golden-ratio
 * fraction on each call, so consecutive colours land far apart on the hue circle. LTFTypeConverter
 * makes expandable property grids show translated display names.
 */
namespace NestCNSMelbelia
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;
  using System.ComponentModel;
  using System.Runtime.InteropServices;
  using System.Windows.Forms;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using DALVEREX.Genamo;
  using DALVEREX.DORROTRA;
  using DALVEREX.DORROTRA.Commands;
  using DALVEREX.DORROTRA.Properties;

  internal class CommandAutoColorParts : IUserCommand
  {
    public void Execute()
    {
      // A null selection ends the command; parts are compared both by reference and by guid, so
      // two definitions sharing a guid get one colour slot, and void parts are never coloured.
      List<LinkListNode<Entity>> nes = Cam2d2.CamAPI.SelectParts();
      if (nes == null)
        return;

      Set<Guid> guids = new Set<Guid>();
      Set<Cam2d2.PartDef> parts = new Set<Cam2d2.PartDef>(); // Insieme di "PartDef" utilizzate nel disegno
      foreach (LinkListNode<Entity> n in nes)
      {
        Cam2d2.PartDef part = (n.Data as Cam2d2.EntityPart).Part.Part;
        if (part.VoidPart || parts.Contains(part) || guids.Contains(part.guid))
          continue;
        parts.Add(part);
        guids.Add(part.guid);
      }

      Apply(parts.ToList());
    }

    /// <summary>
    /// Shared by every call of Apply, which replaces it each time, so each call starts a new
    /// palette.
    /// </summary>
    private static ColorSmooth col = new ColorSmooth(0.01, 0.50, 0.80);

    public static void Apply(List<Cam2d2.PartDef> parts)
    {
      // A random starting hue gives a different palette on each run, while saturation 0.5 and
      // value 0.8 stay fixed. Coloured-part display is switched on so that AddPart in the nesting
      // code picks these colours up.
      col = new ColorSmooth(new Random().NextDouble(), 0.50, 0.80);
      CoreAPI.SystemVariables.ColoredParts = true;
      foreach (Cam2d2.PartDef part in parts)
      {
        part.PartColor = col.GetNextColor();
      }
      CoreAPI.Redraw();
    }

    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = DORROTRACommandInfo.CmdAutoColorParts;
      unique_id = DORROTRACommandInfo.CmdIdAutoColorParts;
      CommandCustom.Add(unique_id, true);
    }
  }

  // https://www.quora.com/How-would-I-create-a-list-of-n-colors-that-are-as-maximally-visually-distinct-as-possible

  public class ColorSmooth
  {
    private double ColorH = 0.01;
    private double s = 0.6;
    private double v = 0.95;

    public ColorSmooth(double hue = 0.01, double s = 0.5, double v = 0.8)
    {
      this.ColorH = hue;
      this.s = s;
      this.v = v;
    }

    /// <summary>
    /// Converts hue, saturation and value, each clamped to 0..1, to RGB. For example h=0.628,
    /// s=0.5, v=0.8 gives sector 3, a=0.77, b=0.4, c=0.308, d=0.4, hence channels 0.4, 0.492, 0.8,
    /// which become RGB 102, 125, 204.
    /// </summary>
    private Color HSV2RGB(double h, double s, double v)
    {
      // sanity checks
      if (h < 0.0) h = 0.0;
      if (h > 1.0) h = 1.0;
      if (s < 0.0) s = 0.0;
      if (s > 1.0) s = 1.0;
      if (v < 0.0) v = 0.0;
      if (v > 1.0) v = 1.0;

      double a, b, c, d, e, f, g;
      if (s == 0)
      {
        // achromatic (grey)
        double k = v;
        g = k; f = k; e = k;
        // Scaling by 255.5 and truncating keeps a channel of 1.0 at 255.
        return Color.FromArgb((int)(e * 255.5), (int)(f * 255.5), (int)(g * 255.5));
      }

      h *= 6;  // sector 0 to 5
      int i = (int)h;
      a = h - i;  // fractional part of h
      b = v * s;
      c = b * a;
      d = v - b;

      switch (i)
      {
        case 0:
        // Only h=1.0 gives sector 6, which is the same red as sector 0.
        case 6:
          e = v; f = d + c; g = d;
          break;
        case 1:
          e = v - c; f = v; g = d;
          break;
        case 2:
          e = d; f = v; g = d + c;
          break;
        case 3:
          e = d; f = v - c; g = v;
          break;
        case 4:
          e = d + c; f = d; g = v;
          break;
        default:
          e = v; f = d; g = v - c;
          break;
      }

      return Color.FromArgb((int)(e * 255.5), (int)(f * 255.5), (int)(g * 255.5));
    }

    //returns the next color from previous one
    public Color GetNextColor()
    {
      // Adding the golden-ratio fraction modulo 1 spreads hues evenly: starting from 0.01 the hues
      // go 0.628, then 0.246, then 0.864.
      double gr = 0.618033988749895;
      ColorH += gr;
      ColorH %= 1.0;
      return HSV2RGB(ColorH, s, v);
    }
  }
  internal class LTFTypeConverter : ExpandableObjectConverter
  {
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
      // Each descriptor is wrapped so its display name passes through the translator, and the
      // returned collection is read-only.
      PropertyDescriptorCollection propDescs = base.GetProperties(context, value, attributes);
      List<PropertyDescriptor> list = new List<PropertyDescriptor>(propDescs.Count);
      foreach (PropertyDescriptor pd in propDescs)
      {
        list.Add(new DisplayNamePropertyDescriptor(pd, Translator.GetString(pd.DisplayName)));
      }
      return new PropertyDescriptorCollection(list.ToArray(), true);
    }
  }

}
