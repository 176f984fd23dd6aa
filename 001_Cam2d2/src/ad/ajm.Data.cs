namespace ad
{
    // The hidden strings are not in the sources: djz gets a slot for every accessor index and djy
    // zero bytes as long as the accessors' ranges reach. Nothing is decoded into plain text.
    internal partial class ajm
    {
        static ajm()
        {
            djz = new string[14808];
            djy = new byte[210832];
        }
    }
}
