using System;

namespace Turtle
{
    /// <summary>
    /// Colour and pixel helpers. Colours are 0xRRGGBB ints; the top byte, where used, is an
    /// inverted alpha (0 opaque, 255 transparent).
    /// </summary>
    public static class GFXUtil
    {
        public static int EncodeRGB(byte r, byte g, byte b)
        {
            return (r << 16) | (g << 8) | b;
        }

        public static void DecodeRGB(int rgb, out byte r, out byte g, out byte b)
        {
            r = (byte)(rgb >> 16);
            g = (byte)(rgb >> 8);
            b = (byte)rgb;
        }

        public static void DecodeARGB(int argb, out byte a, out byte r, out byte g, out byte b)
        {
            a = (byte)(argb >> 24);
            DecodeRGB(argb, out r, out g, out b);
        }

        public static byte Red(int rgb) { return (byte)(rgb >> 16); }
        public static byte Green(int rgb) { return (byte)(rgb >> 8); }
        public static byte Blue(int rgb) { return (byte)rgb; }

        /// <summary>Flips the alpha byte between the .NET meaning (255 opaque) and Turtle's.</summary>
        public static int InvertAlpha(int argb)
        {
            return argb ^ unchecked((int)0xFF000000);
        }

        public static int ColorToGray(int rgb)
        {
            int g = (Red(rgb) * 30 + Green(rgb) * 59 + Blue(rgb) * 11) / 100;
            return EncodeRGB((byte)g, (byte)g, (byte)g);
        }

        public static int RealToInt(double d)
        {
            return (int)Math.Floor(d + 0.5);
        }

        /// <summary>Orders a and b ascending; true when they were swapped.</summary>
        public static bool Sort(ref double a, ref double b)
        {
            if (a <= b)
                return false;
            double t = a;
            a = b;
            b = t;
            return true;
        }

        public static bool Sort(ref int a, ref int b)
        {
            if (a <= b)
                return false;
            int t = a;
            a = b;
            b = t;
            return true;
        }

        /// <summary>Moves (x2,y2) one unit further along the line from (x1,y1).</summary>
        public static void ExtendByOne(double x1, double y1, ref double x2, ref double y2)
        {
            double dx = x2 - x1, dy = y2 - y1;
            double len = Math.Sqrt(dx * dx + dy * dy);
            if (len <= 0)
                return;
            x2 += dx / len;
            y2 += dy / len;
        }
    }
}
