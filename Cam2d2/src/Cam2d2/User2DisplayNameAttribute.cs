/*
 * Passes the key "User2" and the display name to the base attribute.
 */
namespace Cam2d2
{
    public class User2DisplayNameAttribute : UserDisplayNameAttribute
    {
        public User2DisplayNameAttribute(string displayName) : base("User2", displayName) { }
    }
}
