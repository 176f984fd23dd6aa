/*
 * Passes the key "User5" and the display name to the base attribute.
 */
namespace Cam2d2
{
    public class User5DisplayNameAttribute : UserDisplayNameAttribute
    {
        public User5DisplayNameAttribute(string displayName) : base("User5", displayName) { }
    }
}
