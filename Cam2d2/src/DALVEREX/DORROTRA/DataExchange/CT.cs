namespace DALVEREX.DORROTRA.DataExchange
{
    /// <summary>
    /// The fixed texts of the HP-GL, GEO, PostScript and SVG readers and writers: command
    /// mnemonics and keywords, file extensions, and the SVG element formats SVGWriter fills in
    /// with string.Format (drawing units, the y axis flipped by the inner group).
    /// </summary>
    internal static class CT
    {
        // HP-GL
        public const string IN = "IN";
        public const string NO = "NO";
        public const string PW = "PW";
        public const string PU = "PU";
        public const string PD = "PD";
        public const string EP = "EP";
        // The arc through the current point around a centre by a sweep angle (x, y, degrees).
        public const string CI = "AA";
        public const string HPGL_IGNORED_1 = "SP";
        public const string HPGL_IGNORED_2 = "DF";
        public const string HPGL_IGNORED_3 = "VS";
        public const string HPGL_IGNORED_4 = "LT";
        public const string HPGL_IGNORED_5 = "PG";
        public const string HPGL_IGNORED_6 = "CT";
        public const string HPGL_IGNORED_7 = "WU";
        public const string HPGL_UNKNOWN = "Unknown HP-GL commands ignored: ";
        public const string HPGL_DESCRIPTION = "*.hpgl";
        public const string PLT_DESCRIPTION = "*.plt";

        // GEO keywords
        public const string POINT = "P";
        public const string LINE = "LIN";
        public const string A_SEGMENT = "SEG";
        public const string CIRCLE = "CIR";
        public const string ARC = "ARC";
        public const string A_ARC = "ARCO";
        public const string FLT_GEOMETRY_DESCRIPTION = "*.geo";
        public const string FLT_DAT_DESCRIPTION = "*.dat";

        // PostScript
        public const string PS_ENTITY_NAME = "*.ps";
        public const string EPS_ENTITY_NAME = "*.eps";
        // Stops raised by the interpreter's font handling start with this.
        public const string FLT_POSTSCRIPT = "setfont";

        /// <summary>
        /// The hints added to a font error of the PostScript reader.
        /// </summary>
        public static class StS
        {
            public const string LiteralCommand = "\nThe file draws text with a font this reader does not handle.";
            public const string Generic = "\nOnly paths are read.";
            public const string FontBasedLiteral = "\nText set in fonts is not converted.";
            public const string Recommended = "\nExport the file again with text converted to outlines,";
            public const string HPGLExport = "\nor export it as HP-GL.";
        }

        // SVG
        public const string SVG_EXPORT_FEATURE = "SVG_EXPORT";
        public const string SVG_FILES_FILTER = "SVG-files (*.SVG)";
        public const string SVG_DESCRIPTION = "*.svg";
        public const string SVGZ_FILES_FILTER = "SVGZ-files (*.SVGZ)";
        public const string SVGZ_DESCRIPTION = "*.svgz";
        // Stroke fonts (Genamo...) are drawn with the pen, other fonts filled.
        public const string FONTNAME_GENAMO = "Genamo";

        public const string SVG_PREAMBLE = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\"?>\n";
        // x, y, width, height of the view box; width and height in millimetres.
        public const string SVG_CANVAS_FORMAT = "<svg xmlns=\"http://www.w3.org/2000/svg\" version=\"1.1\" viewBox=\"{0} {1} {2} {3}\" width=\"{4}mm\" height=\"{5}mm\">\n";
        public const string SVG_INNERCANVAS_FORMAT = "<g transform=\"scale({0},{1})";
        public const string SVG_INNERCANVAS_TRANSLATE = " translate({0},{1})\">\n";
        public const string SVG_INNERCANVAS_CLOSE = "</g>\n";
        public const string SVG_INNERCANVAS_CLOSE_FILE = "</g>\n";
        public const string SVG_CANVAS_CLOSE = "</svg>\n";

        // cx, cy, r, style
        public const string SVG_CIRCLE = "<circle cx=\"{0}\" cy=\"{1}\" r=\"{2}\" {3}/>\n";
        // start x, y, rx, ry, rotation, large arc, sweep, end x, y, style
        public const string SVG_ARC = "<path d=\"M {0} {1} A {2} {3} {4} {5} {6} {7} {8}\" {9}/>\n";
        // x1, y1, x2, y2, style
        public const string SVG_LINE = "<line x1=\"{0}\" y1=\"{1}\" x2=\"{2}\" y2=\"{3}\" {4}/>\n";
        // cx, cy, rotation in degrees, rx, ry, style
        public const string SVG_ELLIPSE = "<ellipse transform=\"translate({0} {1}) rotate({2})\" rx=\"{3}\" ry=\"{4}\" {5}/>\n";

        public const string SVG_POLY_OPEN = "<path d=\"";
        public const string SVG_POLY_START = "M {0} {1} ";
        public const string SVG_POLY_ARC = "A {0} {1} {2} {3} {4} {5} {6} ";
        public const string SVG_POLY_LINE = "L {0} {1} ";
        public const string SVG_POLY_CLOSE = "Z ";
        public const string SVG_PATH_DATA_END = "\" ";
        public const string SVG_POLY_END = "/>\n";

        public const string SVG_STYLE = "style=\"";
        public const string SVG_SEP = ";";
        public const string SVG_STYLE_6 = "\"";
        public const string SVG_STROKE = "stroke:";
        public const string SVG_STROKEWIDTH = "stroke-width:";
        public const string SVG_PXSIZE = "px";
        public const string SVG_STROKEOPAC = "stroke-opacity:1";
        public const string SVG_NO_STROKE = "stroke:none";
        public const string SVG_FILLCOLOR = "fill:";
        public const string SVG_FILLOPAC = "fill-opacity:1";
        public const string SVG_NO_FILL = "fill:none";
        public const string SVG_COLOR = "rgb({0},{1},{2})";
    }
}
