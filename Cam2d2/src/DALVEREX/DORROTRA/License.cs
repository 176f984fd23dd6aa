/*
 * Licence key constants, each the string its name states except DORROTRA. Because they are const,
 * the compiler copies each value into every assembly that references it, so changing a value means
 * rebuilding all of those callers, not just this one. Two names that differ only in case or
 * spelling can never match unless their strings are equal.
 */
namespace DALVEREX.DORROTRA
{
    public static class License
    {
        /// <summary>
        /// Each key is its string value, and names can differ, as DORROTRA maps to GEMS.
        /// </summary>
        public const string DORROTRA = "GEMS";   
        public const string DATAEXCHANGE = "DATAEXCHANGE";        
        public const string CAMTOOLS = "CAMTOOLS";     
        public const string SIGNMAKER = "SIGNMAKER";   
        public const string CAM2D = "CAM2D";        
        public const string AWJ = "AWJ";   
        public const string NESTING = "NESTING";   
        public const string AUTONEST = "AUTONEST";   
        public const string TILENEST = "TILENEST";   
        public const string CAM5X = "CAM5X";   
        public const string ORGANIZER = "ORGANIZER";   
        public const string FLOATINGLICENCE = "FLOATINGLICENCE";   
        public const string TUBECUT = "TUBECUT";   
        public const string CAMERA = "CAMERA";   
        public const string POINTFIXTURE = "POINTFIXTURE";   
        
        
    }

}
