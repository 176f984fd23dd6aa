/*
 * Instance properties with fixed strings for image formats, STEP and IGES, a height-field filter
 * and a file-not-supported message. Read them through the single shared CurrentResource instance.
 */
namespace DALVEREX.DORROTRA.CAD
{
    public class StandardStrings
    {
        public static readonly StandardStrings CurrentResource = new StandardStrings();
        public string BMP { get { return ""; } }
        public string HFFilter { get { return ""; } }
        public string IGES { get { return ""; } }
        public string JPG { get { return ""; } }
        public string PNG { get { return ""; } }
        public string STEP3D { get { return ""; } }
        public string STEPS { get { return ""; } }
        public string XXFileNotSupported { get { return ""; } }
    }
}
