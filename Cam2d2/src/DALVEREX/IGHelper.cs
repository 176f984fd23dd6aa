/*
 * Gathers the names used by the XML export under the nested IGT class, one read-only static
 * property per name, so code that writes or reads the export refers to each name by member rather
 * than by literal text.
 */
namespace DALVEREX
{
    /// <summary>
    /// A hidden-string holder (like ad.ajm): the tag names of the XML export are not in the
    /// sources; each accessor gives an empty string.
    /// </summary>
    public static class IGHelper
    {
        /// <summary>
        /// The names are get-only properties, not const fields, so a caller reads each value
        /// through a call at run time instead of having it copied into the caller at compile time.
        /// </summary>
        public static class IGT
        {
            public static string Area { get { return ""; } }
            public static string Customer { get { return ""; } }
            public static string Date { get { return ""; } }
            public static string EmptyString { get { return ""; } }
            public static string Entity { get { return ""; } }
            public static string Length { get { return ""; } }
            public static string NCFile { get { return ""; } }
            public static string NCPath { get { return ""; } }
            public static string Name { get { return ""; } }
            public static string NameCount { get { return ""; } }
            public static string NumberCopies { get { return ""; } }
            public static string NumberTools { get { return ""; } }
            public static string OtherEntities { get { return ""; } }
            public static string Part { get { return ""; } }
            public static string PartsList { get { return ""; } }
            /// <summary>
            /// PartsLst and PartsList are separate members, as are Sheet and SheetLst; code must
            /// use the one its own tag needs, since each can be changed alone.
            /// </summary>
            public static string PartsLst { get { return ""; } }
            public static string Perimeter { get { return ""; } }
            public static string Quantity { get { return ""; } }
            public static string Sheet { get { return ""; } }
            public static string SheetLst { get { return ""; } }
            public static string SimCutOrder { get { return ""; } }
            public static string SimCutOrders { get { return ""; } }
            public static string StyMachine { get { return ""; } }
            public static string StyMaterial { get { return ""; } }
            public static string TipoPieza { get { return ""; } }
            public static string Type { get { return ""; } }
            public static string WeightSheet { get { return ""; } }
            public static string XmlDocRootTag { get { return ""; } }
            public static string XmlDocSourceTag { get { return ""; } }
            /// <summary>
            /// The lower-case cutorder and cutorders are members apart from SimCutOrder and
            /// SimCutOrders above and from each other.
            /// </summary>
            public static string cutorder { get { return ""; } }
            public static string cutorders { get { return ""; } }
            public static string height { get { return ""; } }
            public static string idxpart { get { return ""; } }
            public static string macPostName { get { return ""; } }
            public static string matQuality { get { return ""; } }
            public static string matThickness { get { return ""; } }
            public static string time { get { return ""; } }
            public static string vtSolid { get { return ""; } }
            public static string vtVoid { get { return ""; } }
            public static string width { get { return ""; } }
        }
    }
}
