/*
 * Passes the key "User4" and the display name to the base attribute.
 */
namespace Cam2d2
{
    public class User4DisplayNameAttribute : UserDisplayNameAttribute
    {
        public User4DisplayNameAttribute(string displayName) : base("User4", displayName) { }
    }
}
