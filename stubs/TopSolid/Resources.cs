// Stand-in for the resource strings of the outside library TopSolid.Cad.Translator: the height-field
// form (CAD/HeightFieldForm.cs) builds its open-file filter from them and compares the upper-cased
// file extension with them. The library's strings can't be had, so each one is empty.
namespace TopSolid.Cad.Translator
{
    public static class Resources
    {
        public static string STL { get { return ""; } }
        public static string STEP { get { return ""; } }
        public static string OBJ { get { return ""; } }
        public static string ASC { get { return ""; } }
    }
}
