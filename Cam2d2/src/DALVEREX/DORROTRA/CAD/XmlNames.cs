/*
 * Names used for stored pictures: binaries, id, image matrix, picture, and the x/y, x1/y1 and
 * x2/y2 coordinates. Code that reads and code that writes should share these fields.
 */
namespace DALVEREX.DORROTRA.CAD
{
    public static class XmlNames
    {
        public static readonly string BINARIES = "";
        public static readonly string ID = "";
        public static readonly string IMG_MATRIX = "";
        public static readonly string PICTURE = "";
        public static readonly string X = "";
        public static readonly string X1 = "";
        public static readonly string X2 = "";
        public static readonly string Y = "";
        public static readonly string Y1 = "";
        public static readonly string Y2 = "";
    }
}
