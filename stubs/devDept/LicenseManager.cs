// Stand-in for devDept's licence manager: Unlock takes the serial the program passes at start.
namespace devDept
{
    public static class LicenseManager
    {
        public static void Unlock(string serial) { }
    }
}
