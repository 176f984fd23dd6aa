/*
 * Keeps a shared 256-entry colour palette and converts between packed 0xRRGGBB integers,
 * System.Drawing.Color values and the program's colour numbers. There are two palette tables. The
 * static constructor starts on the light-background table. InitializePaletteForBackgroundColor or
 * ReinitializeGlobalPalette swaps the shared reference, depending on whether a background colour
 * tests as light. DORROTRAIntToRGB reads the current palette, but ColorToDORROTRAInt searches the
 * table for the background it is given, so a round trip gives back the same number only when the
 * two agree.
 */
namespace DALVEREX.DORROTRA
{
  public static class ColorUtil
  {
    /// <summary>
    /// Shared reference to whichever table is in force. It is reassigned rather than copied, so
    /// CurrentPalette hands out the table itself, and a write into the returned array changes that
    /// table for every caller.
    /// </summary>
    static int[] RGBValues;
    /// <summary>
    /// Static field initializers run before this body, so RGBValuesLightBackground is already
    /// filled here even though it is declared after the field being set.
    /// </summary>
    static ColorUtil()
    {
      RGBValues = ColorUtil.RGBValuesLightBackground;
    }
    /// <summary>
    /// Each table holds 256 entries, so every index from 0 to 255 that DORROTRAIntToRGB accepts is
    /// in range. Entry 7 is also read by ImageBackColor.
    /// </summary>
    static int[] RGBValuesLightBackground =
      {
15658734, 16711680, 16776960, 65280, 65535, 255, 16711935, 0, 
0x808080, 0xC0C0C0, 16646144, 16744319, 13369344, 13395558,
10027008, 10046540,  8323072,  8339263,  4980736,  4990502, 
16727808, 16752511, 13382400, 13401958, 10036736, 10051404,  8331008,  8343359,  4985600,  4992806,
16744192, 16760703, 13395456, 13408614, 10046464, 10056268,  8339200,  8347455,  4990464,  4995366,
16760576, 16768895, 13408512, 13415014, 10056192, 10061132,  8347392,  8351551,  4995328,  4997670,
16711168, 16777087, 13421568, 13421670, 10066176, 10066252,  8355584,  8355647,  5000192,  5000230,
12582656, 14679935, 10079232, 11717734,  7510272,  8755532,  6258432,  7307071,  3755008,  4344870,
8388352, 12582783,  6736896, 10079334,  5019904,  7510348,  4161280,  6258495,  2509824,  3755046,
4194048, 10485631,  3394560,  8375398,  2529536,  6265164,  2064128,  5209919,  1264640,  3099686,
65024,    8388479,   52224,  6736998,    39168,  5019980,    32512,  4161343,    19456,  2509862,
65343,    8388511,   52275,  6737023,    39206,  5019999,    32543,  4161359,    19475,  2509871,
65407,    8388543,   52326,  6737049,    39244,  5020018,    32575,  4161375,    19494,  2509881,
65471,    8388575,   52377,  6737074,    39282,  5020037,    32607,  4161391,    19513,  2509890,
65278,    8388607,   52428,  6737100,    39321,  5020057,    32639,  4161407,    19532,  2509900,
49151,    8380415,   39372,  6730444,    29337,  5014937,    24447,  4157311,    14668,  2507340,
32767,    8372223,   26316,  6724044,    19609,  5010073,    16255,  4153215,     9804,  2505036,
16383,    8364031,   13260,  6717388,     9881,  5005209,     8063,  4149119,     4940,  2502476,
254,      8355839,     204,  6710988,      153,  5000345,      127,  4145023,       76,  2500172,
4129023, 10452991,  3342540,  8349388,   2490521,  6245529,  2031743,  5193599,   1245260,  3089996,
8323327, 12550143,  6684876, 10053324,   4980889,  7490713,  4128895,  6242175,   2490444,  3745356,
12517631, 14647295, 10027212, 11691724, 7471257, 8735897, 6226047, 7290751, 3735628, 4335180,
16646398, 16744447, 13369548, 13395660, 10027161, 10046617,  8323199,  8339327,  4980812,  4990540,
16711871, 16744415, 13369497, 13395634, 10027122, 10046597,  8323167,  8339311,  4980793,  4990530,
16711807, 16744383, 13369446, 13395609, 10027084, 10046578,  8323135,  8339295,  4980774,  4990521,
16711743, 16744351, 13369395, 13395583, 10027046, 10046559,  8323103,  8339279,  4980755,  4990511,
 3355443,  5987163,  8684676, 11382189, 14079702, 16711422



      };
    /// <summary>
    /// GetPaletteForBackgroundColor picks this table when the background is not light. It has the
    /// same length as the light table, so an index names the same slot in both.
    /// </summary>
    static int[] RGBValuesDarkBackground =
      {
    0, 16711680, 16776960, 65280, 65535, 255, 16711935, 16777215, 
0x808080, 0xC0C0C0, 16646144, 16744319, 13369344, 13395558,
10027008, 10046540,  8323072,  8339263,  4980736,  4990502, 
16727808, 16752511, 13382400, 13401958, 10036736, 10051404,  8331008,  8343359,  4985600,  4992806,
16744192, 16760703, 13395456, 13408614, 10046464, 10056268,  8339200,  8347455,  4990464,  4995366,
16760576, 16768895, 13408512, 13415014, 10056192, 10061132,  8347392,  8351551,  4995328,  4997670,
16711168, 16777087, 13421568, 13421670, 10066176, 10066252,  8355584,  8355647,  5000192,  5000230,
12582656, 14679935, 10079232, 11717734,  7510272,  8755532,  6258432,  7307071,  3755008,  4344870,
8388352, 12582783,  6736896, 10079334,  5019904,  7510348,  4161280,  6258495,  2509824,  3755046,
4194048, 10485631,  3394560,  8375398,  2529536,  6265164,  2064128,  5209919,  1264640,  3099686,
65024,    8388479,   52224,  6736998,    39168,  5019980,    32512,  4161343,    19456,  2509862,
65343,    8388511,   52275,  6737023,    39206,  5019999,    32543,  4161359,    19475,  2509871,
65407,    8388543,   52326,  6737049,    39244,  5020018,    32575,  4161375,    19494,  2509881,
65471,    8388575,   52377,  6737074,    39282,  5020037,    32607,  4161391,    19513,  2509890,
65278,    8388607,   52428,  6737100,    39321,  5020057,    32639,  4161407,    19532,  2509900,
49151,    8380415,   39372,  6730444,    29337,  5014937,    24447,  4157311,    14668,  2507340,
32767,    8372223,   26316,  6724044,    19609,  5010073,    16255,  4153215,     9804,  2505036,
16383,    8364031,   13260,  6717388,     9881,  5005209,     8063,  4149119,     4940,  2502476,
254,      8355839,     204,  6710988,      153,  5000345,      127,  4145023,       76,  2500172,
4129023, 10452991,  3342540,  8349388,   2490521,  6245529,  2031743,  5193599,   1245260,  3089996,
8323327, 12550143,  6684876, 10053324,   4980889,  7490713,  4128895,  6242175,   2490444,  3745356,
12517631, 14647295, 10027212, 11691724, 7471257, 8735897, 6226047, 7290751, 3735628, 4335180,
16646398, 16744447, 13369548, 13395660, 10027161, 10046617,  8323199,  8339327,  4980812,  4990540,
16711871, 16744415, 13369497, 13395634, 10027122, 10046597,  8323167,  8339311,  4980793,  4990530,
16711807, 16744383, 13369446, 13395609, 10027084, 10046578,  8323135,  8339295,  4980774,  4990521,
16711743, 16744351, 13369395, 13395583, 10027046, 10046559,  8323103,  8339279,  4980755,  4990511,
 3355443,  5987163,  8684676, 11382189, 14079702, 16711422

      };
    static public int[] CurrentPalette => RGBValues;
    /// <summary>
    /// Tests entry 7 of the current palette and returns the opposite shade. In the light table that
    /// entry is 0, so IsLightColor finds dwhite 195075 against dblack 0 and reports dark, and White
    /// is returned.
    /// </summary>
    static public System.Drawing.Color ImageBackColor => !ColorUtil.IsLightColor(ColorUtil.RGBValues[7])?
      System.Drawing.Color.White:
      System.Drawing.Color.Black;


    #region ChangeColorBrightness

    /// <summary>
    /// Changes the color brightness by a certain factor.
    /// </summary>
    /// <param name="color"></param>
    /// <param name="correctionFactor"></param>
    /// <returns></returns>
    public static System.Drawing.Color ChangeColorBrightness(System.Drawing.Color color, double correctionFactor)
    {
      double red = (double)color.R;
      double green = (double)color.G;
      double blue = (double)color.B;

      // A negative factor darkens by scaling every channel by 1 + factor, so -0.25 turns R 200
      // into 150. A zero or positive factor moves each channel toward 255 by that fraction.
      if (correctionFactor < 0)
      {
        correctionFactor = 1 + correctionFactor;
        red *= correctionFactor;
        green *= correctionFactor;
        blue *= correctionFactor;
      }
      else
      {
        // Example: factor 0.5 with R 100 gives 155 * 0.5 + 100 = 177.5, which the cast below
        // truncates to 177. Factors outside -1 to 1 push channels below 0 or above 255, and
        // Color.FromArgb rejects those with an ArgumentException.
        red = (255 - red) * correctionFactor + red;
        green = (255 - green) * correctionFactor + green;
        blue = (255 - blue) * correctionFactor + blue;
      }

      // Alpha is carried over unchanged, and the int casts truncate toward zero rather than round.
      return System.Drawing.Color.FromArgb(color.A, (int)red, (int)green, (int)blue);
    }

    #endregion

    public static double Luma(int rgb)
    {
      // Shift binds tighter than &, so each line takes one byte as (rgb >> n) & 0xFF and scales it
      // to the range 0 to 1.
      double r = (rgb >> 16 & 0xFF) / 255.0;
      double g = (rgb >> 8 & 0xFF) / 255.0;
      double b = (rgb >> 0 & 0xFF) / 255.0;
      // Weighted sum in the range 0 to 1; for example 0xFF0000 gives 0.30 and 0xFFFFFF gives 1.0.
      return 0.30 * r + 0.59 * g + 0.11 * b;
    }

    public static double Luma2(int rgb)
    {
      double R = (rgb >> 16 & 0xFF) / 255.0;
      double G = (rgb >> 8 & 0xFF) / 255.0;
      double B = (rgb >> 0 & 0xFF) / 255.0;
      // Applies the same weights to squared channels, then takes the square root. For 0xFF0000
      // this gives sqrt(0.299), about 0.547, against Luma's 0.30 for the same input.
      return System.Math.Sqrt(0.299 * R * R + 0.587 * G * G + 0.114 * B * B);
    }

#region RGBToColor

    /// <summary>
    /// Convert an rgb value to a Drawing.Color.
    /// </summary>
    /// <param name="rgb"></param>
    /// <returns></returns>
    public static System.Drawing.Color RGBToColor(int rgb)
    {
      // The masks drop everything above the low 24 bits, and the three-argument FromArgb returns
      // an opaque colour with alpha 255.
      int r = (rgb & 0xff0000) >> 16;
      int g = (rgb & 0x00ff00) >> 8;
      int b = (rgb & 0x0000ff) >> 0;
      return System.Drawing.Color.FromArgb(r, g, b);
    }

#endregion

    public static int ColorToRGB(System.Drawing.Color color)
    {
      // Alpha is dropped, so the result always lies between 0 and 0xFFFFFF, and for opaque colours
      // this reverses RGBToColor.
      return color.R << 16 | color.G << 8 | color.B; 
    }

    /// <summary>
    /// Index 256 means the layer colour, other values above 255 fall back to white, and a negative
    /// value holds a direct RGB stored as its negation (see ColorToDORROTRAIntToRGB's inverse
    /// below).
    /// </summary>
    public static int DORROTRAIntToRGB(int index, int layerrgb)
    {
      // If ByLayer is above 255, as the comment above says, this test must stay ahead of the next
      // one, or the layer colour could never be returned.
      if (index == CadColor.ByLayer) return layerrgb;
      if (index > 255) return 0xffffff;
      if( index<0) return -index;
      // Indices 0 to 255 read the current shared palette, so the same index can give a different
      // RGB after the palette is switched.
      return CurrentPalette[index];
    }
    public static int DORROTRAIntToRGB(int index)
    {
      // With no layer colour supplied, ByLayer resolves to 0xffffff.
      return DORROTRAIntToRGB(index,0xffffff);
    }


    public static bool IsLightColor(int rgb)
    {
      // Abs lets a negated direct RGB, as stored by ColorToDORROTRAInt, be tested as the colour it
      // holds.
      rgb = System.Math.Abs(rgb);
      int r = (rgb >> 16) & 0xff;
      int g = (rgb >> 8) & 0xff;
      int b = (rgb >> 0) & 0xff;

      int rshift = 255 - r;
      int gshift = 255 - g;
      int bshift = 255 - b;

      // Compares the squared distance to 0xFFFFFF with the squared distance to 0, and equal
      // distances count as dark. Example with 0x808080: dwhite = 3*127^2 = 48387 and dblack =
      // 3*128^2 = 49152, so the colour is light.
      int dwhite = rshift * rshift + gshift * gshift + bshift * bshift;
      int dblack = r * r + g * g + b * b;
      return dwhite < dblack;
    }
    public static void ReinitializeGlobalPalette()
    {
      // Picks the palette from the current RGBGradientTop system variable. Call it after that
      // value changes so that palette lookups follow the new background.
      InitializePaletteForBackgroundColor(CoreAPI.SystemVariables.RGBGradientTop);
    }
    internal static int[] GetPaletteForBackgroundColor(int rgbback)
    {
      // A background that is not light gets the dark table. For example, background 0 has dwhite
      // 195075 above dblack 0, so it selects RGBValuesDarkBackground.
      if (!ColorUtil.IsLightColor(rgbback))
        return RGBValuesDarkBackground;
      else
        return RGBValuesLightBackground;
    }
    public static void InitializePaletteForBackgroundColor(int rgbback)
    {
      // Only the shared reference changes. Colour numbers already stored keep their index, so they
      // now render with the new table's entry at that index.
      RGBValues = GetPaletteForBackgroundColor(rgbback);
    }
    public static System.Drawing.Color DORROTRAIntToColor(int dorrotraColor, int layerrgb)
    {
      int rgb = ColorUtil.DORROTRAIntToRGB(dorrotraColor,layerrgb);
      return ColorUtil.RGBToColor(rgb);
    }
    public static System.Drawing.Color DORROTRAIntToColor(int dorrotraColor)
    {
      return DORROTRAIntToColor(dorrotraColor, 0xffffff);
    }


    public static int ColorToDORROTRAInt(System.Drawing.Color color,int rgbback)
    {
      // Alpha is dropped before matching, so only the RGB part is compared.
      int rgb = ColorUtil.ColorToRGB(color);

      // Searches the table for the given background, not the current palette. If a value occurs
      // more than once, the lowest matching index wins.
      int[] palette = GetPaletteForBackgroundColor(rgbback);
      int i = 0;
      foreach (int c in palette)
      {
        if (c == rgb)
          return i;
        i++;
      }

      // A colour missing from the table is stored negated, which DORROTRAIntToRGB and IsLightColor
      // undo. Both tables contain 0, so 0 always matches an index and never becomes -0.
      return -rgb;
    }


    public static int ColorToDORROTRAInt(System.Drawing.Color color)
    {
      // Assumes a white background, so the colour is matched against the light table.
      return ColorToDORROTRAInt(color, 0xffffff);
    }

    // Colours as 0xRRGGBB, for painting.
    public const int White = 0xFFFFFF;
    public const int Yellow = 0xFFFF00;
    public const int Red = 0xFF0000;

    public static int RGB(int r, int g, int b)
    {
      // The inputs are not masked, so values outside 0 to 255 spill into neighbouring channels;
      // for example, r = 256 sets bit 24.
      return (r << 16) | (g << 8) | b;
    }
  }//end cls

}
