/*
 * Names for a height field's properties: its position, width and height, point counts in x and y,
 * its data, and a colour-stop count with key and value entries. Static readonly fields are read at
 * run time and are not copied into callers.
 */
namespace DALVEREX.DORROTRA.CAD
{
    public static class LFS
    {
        public static readonly string ENTITY_HEIGHTFIELD_COLOSTOP_COUNT = "";
        public static readonly string ENTITY_HEIGHTFIELD_COLOSTOP_KEY = "";
        public static readonly string ENTITY_HEIGHTFIELD_COLOSTOP_VALUE = "";
        public static readonly string ENTITY_HEIGHTFIELD_DATA = "";
        public static readonly string ENTITY_HEIGHTFIELD_HEIGHT = "";
        public static readonly string ENTITY_HEIGHTFIELD_NUM_POINTS_X = "";
        public static readonly string ENTITY_HEIGHTFIELD_NUM_POINTS_Y = "";
        public static readonly string ENTITY_HEIGHTFIELD_WIDTH = "";
        public static readonly string ENTITY_HEIGHTFIELD_X = "";
        public static readonly string ENTITY_HEIGHTFIELD_Y = "";
    }
}
