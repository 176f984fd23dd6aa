// Stand-in for the client of the licence hardware key (dongle) that the licence requests read
// (DALVEREX/DORROTRA/LicenseSystem/License_XML.cs): a licensing client that finds no key.
namespace DALVEREX.DORROTRA.LicenseSystem
{
    public static class Dongle
    {
        /// <summary>The ID of the attached key; -1: no key present.</summary>
        public static int GetDongleID() => -1;
    }
}
