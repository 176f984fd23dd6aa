/*
 * Holds named color constants as ints laid out 0xRRGGBB with the top byte left zero, so red is
 * bits 16 to 23, green bits 8 to 15 and blue bits 0 to 7. A channel is read back with (c >> 16) &
 * 0xFF, (c >> 8) & 0xFF and c & 0xFF. Transparent is the one constant outside that layout. Some
 * names share a value, so the constants cannot all serve as distinct keys or case labels.
 */
namespace Turtle
{
    /// <summary>
    /// This defines some predefined colors in a 0xRRGGBB integer format. 
    /// </summary>
    public class Colors
    {
        /// <summary>
        /// -1 is 0xFFFFFFFF, so its top byte is nonzero and it can never equal any other constant
        /// here. Masking its channels as above would give 0xFF for each, the same as White, so it
        /// has to be tested for before unpacking.
        /// </summary>
        public const int Transparent = -1;
        public const int AliceBlue = 0x00f0f8ff;
        public const int AntiqueWhite = 0x00faebd7;
        /// <summary>
        /// Same value as Cyan, so a switch with both as case labels does not compile, and a lookup
        /// from value to name can only give one of them.
        /// </summary>
        public const int Aqua = 0x0000ffff;
        public const int Aquamarine = 0x007fffd4;
        public const int Azure = 0x00f0ffff;
        public const int Beige = 0x00f5f5dc;
        public const int Bisque = 0x00ffe4c4;
        /// <summary>
        /// All channels zero, so Black equals the default value of an int field.
        /// </summary>
        public const int Black = 0x00000000;
        public const int BlanchedAlmond = 0x00ffebcd;
        /// <summary>
        /// Blue sits only in the low byte: 0x0000FF gives red 0, green 0 and blue 255.
        /// </summary>
        public const int Blue = 0x000000ff;
        public const int BlueViolet = 0x008a2be2;
        public const int Brown = 0x00a52a2a;
        public const int BurlyWood = 0x00deb887;
        public const int CadetBlue = 0x005f9ea0;
        public const int Chartreuse = 0x007fff00;
        public const int Chocolate = 0x00d2691e;
        public const int Coral = 0x00ff7f50;
        public const int CornflowerBlue = 0x006495ed;
        public const int Cornsilk = 0x00fff8dc;
        public const int Crimson = 0x00dc143c;
        /// <summary>
        /// Equal to Aqua; the two are interchangeable wherever a color value is compared.
        /// </summary>
        public const int Cyan = 0x0000ffff;
        public const int DarkBlue = 0x0000008b;
        public const int DarkCyan = 0x00008b8b;
        public const int DarkGoldenrod = 0x00b8860b;
        /// <summary>
        /// Its channels are 0xA9 (169) each, higher than Gray's 0x80 (128), so by value DarkGray is
        /// the lighter of the two.
        /// </summary>
        public const int DarkGray = 0x00a9a9a9;
        public const int DarkGreen = 0x00006400;
        public const int DarkKhaki = 0x00bdb76b;
        public const int DarkMagenta = 0x008b008b;
        public const int DarkOliveGreen = 0x00556b2f;
        public const int DarkOrange = 0x00ff8c00;
        public const int DarkOrchid = 0x009932cc;
        public const int DarkRed = 0x008b0000;
        public const int DarkSalmon = 0x00e9967a;
        public const int DarkSeaGreen = 0x008fbc8b;
        public const int DarkSlateBlue = 0x00483d8b;
        public const int DarkSlateGray = 0x002f4f4f;
        public const int DarkTurquoise = 0x0000ced1;
        public const int DarkViolet = 0x009400d3;
        public const int DeepPink = 0x00ff1493;
        public const int DeepSkyBlue = 0x0000bfff;
        public const int DimGray = 0x00696969;
        public const int DodgerBlue = 0x001e90ff;
        public const int Firebrick = 0x00b22222;
        public const int FloralWhite = 0x00fffaf0;
        public const int ForestGreen = 0x00228b22;
        /// <summary>
        /// Same value as Magenta: red and blue at full, green at zero.
        /// </summary>
        public const int Fuchsia = 0x00ff00ff;
        public const int Gainsboro = 0x00dcdcdc;
        public const int GhostWhite = 0x00f8f8ff;
        public const int Gold = 0x00ffd700;
        public const int Goldenrod = 0x00daa520;
        /// <summary>
        /// Each channel is 0x80, exactly half of 255 rounded up.
        /// </summary>
        public const int Gray = 0x00808080;
        /// <summary>
        /// Green has its green channel at 0x80 (128), half intensity; full green, 0x00FF00, is
        /// Lime.
        /// </summary>
        public const int Green = 0x00008000;
        public const int GreenYellow = 0x00adff2f;
        public const int Honeydew = 0x00f0fff0;
        public const int HotPink = 0x00ff69b4;
        public const int IndianRed = 0x00cd5c5c;
        public const int Indigo = 0x004b0082;
        public const int Ivory = 0x00fffff0;
        public const int Khaki = 0x00f0e68c;
        public const int Lavender = 0x00e6e6fa;
        public const int LavenderBlush = 0x00fff0f5;
        public const int LawnGreen = 0x007cfc00;
        public const int LemonChiffon = 0x00fffacd;
        public const int LightBlue = 0x00add8e6;
        public const int LightCoral = 0x00f08080;
        public const int LightCyan = 0x00e0ffff;
        public const int LightGoldenrodYellow = 0x00fafad2;
        public const int LightGreen = 0x0090ee90;
        public const int LightGray = 0x00d3d3d3;
        public const int LightPink = 0x00ffb6c1;
        public const int LightSalmon = 0x00ffa07a;
        public const int LightSeaGreen = 0x0020b2aa;
        public const int LightSkyBlue = 0x0087cefa;
        public const int LightSlateGray = 0x00778899;
        public const int LightSteelBlue = 0x00b0c4de;
        public const int LightYellow = 0x00ffffe0;
        /// <summary>
        /// The pure green channel at 255, twice the green byte of Green.
        /// </summary>
        public const int Lime = 0x0000ff00;
        public const int LimeGreen = 0x0032cd32;
        public const int Linen = 0x00faf0e6;
        public const int Magenta = 0x00ff00ff;
        public const int Maroon = 0x00800000;
        public const int MediumAquamarine = 0x0066cdaa;
        public const int MediumBlue = 0x000000cd;
        public const int MediumOrchid = 0x00ba55d3;
        public const int MediumPurple = 0x009370db;
        public const int MediumSeaGreen = 0x003cb371;
        public const int MediumSlateBlue = 0x007b68ee;
        public const int MediumSpringGreen = 0x0000fa9a;
        public const int MediumTurquoise = 0x0048d1cc;
        public const int MediumVioletRed = 0x00c71585;
        public const int MidnightBlue = 0x00191970;
        public const int MintCream = 0x00f5fffa;
        public const int MistyRose = 0x00ffe4e1;
        public const int Moccasin = 0x00ffe4b5;
        public const int NavajoWhite = 0x00ffdead;
        /// <summary>
        /// Half-intensity blue: 0x80 in the low byte and zero elsewhere.
        /// </summary>
        public const int Navy = 0x00000080;
        public const int OldLace = 0x00fdf5e6;
        public const int Olive = 0x00808000;
        public const int OliveDrab = 0x006b8e23;
        public const int Orange = 0x00ffa500;
        public const int OrangeRed = 0x00ff4500;
        public const int Orchid = 0x00da70d6;
        public const int PaleGoldenrod = 0x00eee8aa;
        public const int PaleGreen = 0x0098fb98;
        public const int PaleTurquoise = 0x00afeeee;
        public const int PaleVioletRed = 0x00db7093;
        public const int PapayaWhip = 0x00ffefd5;
        public const int PeachPuff = 0x00ffdab9;
        public const int Peru = 0x00cd853f;
        public const int Pink = 0x00ffc0cb;
        public const int Plum = 0x00dda0dd;
        public const int PowderBlue = 0x00b0e0e6;
        public const int Purple = 0x00800080;
        /// <summary>
        /// (0x00FF0000 &gt;&gt; 16) &amp; 0xFF gives 255 for red, while the green and blue bytes
        /// are zero.
        /// </summary>
        public const int Red = 0x00ff0000;
        public const int RosyBrown = 0x00bc8f8f;
        public const int RoyalBlue = 0x004169e1;
        public const int SaddleBrown = 0x008b4513;
        public const int Salmon = 0x00fa8072;
        public const int SandyBrown = 0x00f4a460;
        public const int SeaGreen = 0x002e8b57;
        public const int SeaShell = 0x00fff5ee;
        public const int Sienna = 0x00a0522d;
        public const int Silver = 0x00c0c0c0;
        public const int SkyBlue = 0x0087ceeb;
        public const int SlateBlue = 0x006a5acd;
        public const int SlateGray = 0x00708090;
        public const int Snow = 0x00fffafa;
        public const int SpringGreen = 0x0000ff7f;
        public const int SteelBlue = 0x004682b4;
        public const int Tan = 0x00d2b48c;
        /// <summary>
        /// Green and blue at 0x80 each, half of Cyan's 0xFF in both channels.
        /// </summary>
        public const int Teal = 0x00008080;
        public const int Thistle = 0x00d8bfd8;
        public const int Tomato = 0x00ff6347;
        public const int Turquoise = 0x0040e0d0;
        public const int Violet = 0x00ee82ee;
        public const int Wheat = 0x00f5deb3;
        /// <summary>
        /// All three channels at 255; it differs from Transparent only in the top byte, which is
        /// zero here.
        /// </summary>
        public const int White = 0x00ffffff;
        public const int WhiteSmoke = 0x00f5f5f5;
        /// <summary>
        /// Yellow combines full red and full green: 0xFF0000 | 0x00FF00.
        /// </summary>
        public const int Yellow = 0x00ffff00;
        public const int YellowGreen = 0x009acd32;
    }
}
